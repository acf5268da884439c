using System.Drawing;

namespace Cuboids.Properties
{
    /// <summary>
    /// The resources embedded in Cuboids.dll.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// A blank 16×16 placeholder for the effect's icon.
        /// </summary>
        internal static Bitmap EffectIcon
        {
            get
            {
                return new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream("Cuboids.Properties.EffectIcon.png"));
            }
        }
    }
}
