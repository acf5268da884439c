// Stand-in for the PaintDotNet editor itself: a short host program that does the editor's part for an
// effect plug-in. It loads the DLL, lists its effects, prints their dialog, applies the settings given
// as Name=value, renders the selection and writes the picture as PNG.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.Linq;
using System.Reflection;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;

namespace PaintDotNet
{
    public static class Host
    {
        public static int Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.Error.WriteLine("usage: PaintDotNet.exe Plugin.dll in.png out.png [x,y,width,height] [Name=value ...]");
                return 2;
            }
            using (Bitmap input = new Bitmap(args[1]))
            using (Surface source = new Surface(input.Width, input.Height))
            {
                using (Graphics g = new RenderArgs(source).Graphics)
                {
                    g.CompositingMode = CompositingMode.SourceCopy;
                    g.DrawImage(input, source.Bounds);
                }
                string[] settings = args.Skip(3).ToArray();
                Rectangle selection = source.Bounds;
                if (settings.Length > 0 && !settings[0].Contains("="))
                {
                    int[] r = settings[0].Split(',').Select(int.Parse).ToArray();
                    selection = new Rectangle(r[0], r[1], r[2], r[3]);
                    settings = settings.Skip(1).ToArray();
                }
                foreach (Type type in Assembly.LoadFrom(args[0]).GetExportedTypes().Where(t => !t.IsAbstract && typeof(PropertyBasedEffect).IsAssignableFrom(t)))
                {
                    using (PropertyBasedEffect effect = (PropertyBasedEffect)Activator.CreateInstance(type))
                    {
                        PluginSupportInfoAttribute support = type.GetCustomAttribute<PluginSupportInfoAttribute>();
                        IPluginSupportInfo info = (IPluginSupportInfo)Activator.CreateInstance(support.Type);
                        Console.WriteLine("Effect: {0} > {1}, icon {2}x{3}", effect.SubMenuName, effect.Name, effect.Image.Width, effect.Image.Height);
                        Console.WriteLine("Support info ({0}): {1} {2} by {3}, {4}, website {5}", support.DisplayName, info.DisplayName, info.Version, info.Author, info.Copyright, info.WebsiteUri);

                        effect.EnvironmentParameters = new EffectEnvironmentParameters(source, selection);
                        PropertyCollection props = effect.CreatePropertyCollection();
                        ShowDialog(effect, props);
                        foreach (string setting in settings)
                        {
                            string[] nameValue = setting.Split(new[] { '=' }, 2);
                            Property property = props.FirstOrDefault(p => p.Name == nameValue[0]);
                            try
                            {
                                if (property == null)
                                    throw new ArgumentException(nameValue[0] + " is not a setting of " + effect.Name);
                                property.Value = Parse(nameValue.Last(), property.DefaultValue);
                            }
                            catch (Exception e) when (e is ArgumentException || e is FormatException)
                            {
                                Console.Error.WriteLine("refused: " + setting + ": " + e.Message);
                                return 1;
                            }
                        }
                        using (Surface dest = RenderEffect(effect, props))
                        {
                            dest.CreateAliasedBitmap().Save(args[2], ImageFormat.Png);
                        }
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Prints the dialog: the window title, then each setting's control, default, range and underlay.
        /// </summary>
        private static void ShowDialog(PropertyBasedEffect effect, PropertyCollection props)
        {
            PropertyCollection window = new PropertyCollection(new[]
            {
                new Property(ControlInfoPropertyNames.WindowTitle, effect.Name),
                new Property(ControlInfoPropertyNames.SaveConfigWithHistoryFunction, false)
            });
            effect.CustomizeConfigUIWindowProperties(window);
            Console.WriteLine("Dialog: " + window[ControlInfoPropertyNames.WindowTitle].Value);
            ControlInfo configUI = effect.CreateConfigUI(props);
            foreach (Property property in props)
            {
                string label = new[] { ControlInfoPropertyNames.DisplayName, ControlInfoPropertyNames.Description, ControlInfoPropertyNames.ButtonText }
                    .Select(which => configUI.GetPropertyControlValue(property.Name, which) as string).FirstOrDefault(text => !string.IsNullOrEmpty(text));
                Console.Write("  {0}: \"{1}\" {2}, default {3}", property.Name, label, configUI.GetPropertyControlType(property.Name), Format(property.DefaultValue));
                if (property.MinValue != null)
                    Console.Write(", range {0} .. {1}", Format(property.MinValue), Format(property.MaxValue));
                if (configUI.GetPropertyControlValue(property.Name, ControlInfoPropertyNames.StaticImageUnderlay) is ImageResource)
                    Console.Write(", picture underlay");
                Console.WriteLine();
            }
        }

        private static string Format(object value)
        {
            return value is Pair<double, double> pair ? Format(pair.First) + "," + Format(pair.Second) : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static object Parse(string text, object like)
        {
            if (like is Pair<double, double>)
            {
                double[] xy = text.Split(',').Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                return Pair.Create(xy[0], xy[1]);
            }
            return Convert.ChangeType(text, like.GetType(), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The editor's render pass: the destination starts as a copy of the source, the effect gets its
        /// settings, then renders the selection's bounds.
        /// </summary>
        public static Surface RenderEffect(PropertyBasedEffect effect, PropertyCollection props)
        {
            Surface source = effect.EnvironmentParameters.SourceSurface;
            Surface dest = new Surface(source.Width, source.Height);
            dest.CopySurface(source, new[] { source.Bounds }, 0, 1);
            effect.SetRenderInfo(new PropertyBasedEffectConfigToken(props), new RenderArgs(dest), new RenderArgs(source));
            // This stub makes one Render call covering the selection's bounding rectangle.
            // Paint.NET splits the area into many rectangles and renders them across several
            // calls, possibly on several threads.
            effect.Render(new[] { effect.EnvironmentParameters.GetSelection(source.Bounds).GetBoundsInt() }, 0, 1);
            return dest;
        }
    }
}
