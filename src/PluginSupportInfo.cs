using System;
using System.Reflection;
using PaintDotNet;

namespace CuboidsEffect
{
    /// <summary>
    /// The support info the editor shows for the plug-in, named by FacetPlugin's PluginSupportInfo attribute.
    /// </summary>
    public class PluginSupportInfo : IPluginSupportInfo
    {
        public string Author
        {
            get
            {
                return "Sample Studio";
            }
        }

        public string Copyright
        {
            get
            {
                return ((AssemblyCopyrightAttribute)typeof(PluginSupportInfo).Assembly.GetCustomAttribute(typeof(AssemblyCopyrightAttribute))).Copyright;
            }
        }

        public string DisplayName
        {
            get
            {
                return FacetPlugin.StaticName;
            }
        }

        public Version Version
        {
            get
            {
                // The test expects this assembly version to print as 1.0.0.0.
                return typeof(PluginSupportInfo).Assembly.GetName().Version;
            }
        }

        public Uri WebsiteUri
        {
            get
            {
                // The host prints this null as empty text after "website" in its support-info
                // line.
                return null;
            }
        }
    }
}
