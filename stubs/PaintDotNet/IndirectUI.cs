// Stand-in for the PaintDotNet editor's dialog description types, which no registry serves: only the
// members that the plug-in and the stand-in host program call.
using System.Collections.Generic;
using System.Drawing;

namespace PaintDotNet.IndirectUI
{
    public enum ControlInfoPropertyNames
    {
        DisplayName,
        Description,
        SliderSmallChange,
        SliderLargeChange,
        UpDownIncrement,
        SliderSmallChangeX,
        SliderLargeChangeX,
        UpDownIncrementX,
        SliderSmallChangeY,
        SliderLargeChangeY,
        UpDownIncrementY,
        StaticImageUnderlay,
        ButtonText,
        WindowTitle,
        SaveConfigWithHistoryFunction
    }

    public enum PropertyControlType
    {
        Slider,
        PanAndSlider,
        CheckBox,
        IncrementButton
    }

    public sealed class ImageResource
    {
        private ImageResource(Image image)
        {
            Image = image;
        }

        public Image Image { get; }

        public static ImageResource FromImage(Image image)
        {
            return new ImageResource(image);
        }
    }

    /// <summary>
    /// What the dialog shows for each property: its control type and the values set on that control.
    /// </summary>
    public sealed class ControlInfo
    {
        private readonly Dictionary<string, PropertyControlType> types = new Dictionary<string, PropertyControlType>();
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public void SetPropertyControlType(object propertyName, PropertyControlType type)
        {
            types[propertyName.ToString()] = type;
        }

        public PropertyControlType GetPropertyControlType(object propertyName)
        {
            return types[propertyName.ToString()];
        }

        public void SetPropertyControlValue(object propertyName, ControlInfoPropertyNames controlPropertyName, object value)
        {
            values[propertyName + "." + controlPropertyName] = value;
        }

        public object GetPropertyControlValue(object propertyName, ControlInfoPropertyNames controlPropertyName)
        {
            object value;
            return values.TryGetValue(propertyName + "." + controlPropertyName, out value) ? value : null;
        }
    }
}
