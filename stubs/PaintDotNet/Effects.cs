// Stand-in for the PaintDotNet editor's effect API, which no registry serves: only the members that
// the plug-in and the stand-in host program call.
using System;
using System.Drawing;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;

namespace PaintDotNet.Effects
{
    [Flags]
    public enum EffectFlags
    {
        None = 0,
        Configurable = 1
    }

    public sealed class EffectEnvironmentParameters
    {
        private readonly Rectangle selection;

        public EffectEnvironmentParameters(Surface sourceSurface, Rectangle selection)
        {
            SourceSurface = sourceSurface;
            this.selection = selection;
        }

        public Surface SourceSurface { get; }

        public PdnRegion GetSelection(Rectangle boundingRect)
        {
            // In this stub the selection is a single rectangle clipped to boundingRect. In
            // Paint.NET a selection can have any shape, and GetBoundsInt gives only its bounds.
            return new PdnRegion(Rectangle.Intersect(selection, boundingRect));
        }
    }

    public sealed class PropertyBasedEffectConfigToken
    {
        private readonly PropertyCollection properties;

        public PropertyBasedEffectConfigToken(PropertyCollection properties)
        {
            this.properties = properties;
        }

        public T GetProperty<T>(object propertyName) where T : Property
        {
            return (T)properties[propertyName];
        }
    }

    /// <summary>
    /// An effect whose settings are a property collection; the host calls the public members, the
    /// plug-in overrides the protected ones.
    /// </summary>
    public abstract class PropertyBasedEffect : IDisposable
    {
        private volatile bool cancelRequested;

        /// <summary>
        /// This stub drops the flags argument, unlike Paint.NET's Effect, which keeps it in its
        /// EffectFlags property.
        /// </summary>
        protected PropertyBasedEffect(string name, Image image, string subMenuName, EffectFlags flags)
        {
            Name = name;
            Image = image;
            SubMenuName = subMenuName;
        }

        public string Name { get; }

        public Image Image { get; }

        public string SubMenuName { get; }

        public EffectEnvironmentParameters EnvironmentParameters { get; set; }

        public bool IsCancelRequested
        {
            get { return cancelRequested; }
        }

        protected RenderArgs DstArgs { get; private set; }

        public void SignalCancelRequest()
        {
            cancelRequested = true;
        }

        public PropertyCollection CreatePropertyCollection()
        {
            return OnCreatePropertyCollection();
        }

        public ControlInfo CreateConfigUI(PropertyCollection props)
        {
            return OnCreateConfigUI(props);
        }

        public void CustomizeConfigUIWindowProperties(PropertyCollection props)
        {
            OnCustomizeConfigUIWindowProperties(props);
        }

        public void SetRenderInfo(PropertyBasedEffectConfigToken token, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            DstArgs = dstArgs;
            OnSetRenderInfo(token, dstArgs, srcArgs);
        }

        public void Render(Rectangle[] rois, int startIndex, int length)
        {
            OnRender(rois, startIndex, length);
        }

        public void Dispose()
        {
            OnDispose(true);
        }

        protected abstract PropertyCollection OnCreatePropertyCollection();

        protected virtual ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            return CreateDefaultConfigUI(props);
        }

        /// <summary>
        /// A slider for each number, a pad with sliders for each vector, a check box for each flag.
        /// </summary>
        protected static ControlInfo CreateDefaultConfigUI(PropertyCollection props)
        {
            ControlInfo configUI = new ControlInfo();
            foreach (Property property in props)
            {
                configUI.SetPropertyControlType(property.Name, property is DoubleVectorProperty ? PropertyControlType.PanAndSlider
                    : property is BooleanProperty ? PropertyControlType.CheckBox : PropertyControlType.Slider);
                configUI.SetPropertyControlValue(property.Name, ControlInfoPropertyNames.DisplayName, property.Name);
            }
            return configUI;
        }

        protected virtual void OnCustomizeConfigUIWindowProperties(PropertyCollection props)
        {
        }

        protected virtual void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
        }

        protected abstract void OnRender(Rectangle[] rois, int startIndex, int length);

        protected virtual void OnDispose(bool disposing)
        {
        }
    }
}
