using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using CuboidsEffect;
using PaintDotNet;
using Xunit;

namespace Cuboids.Tests
{
    /// <summary>
    /// The listing and the dialog, as the stand-in host program loads Cuboids.dll and prints them.
    /// </summary>
    public class HostTests
    {
        /// <summary>
        /// xUnit creates a new instance of the class for each test, so this path is unique to one
        /// test, and File.Exists there only sees that test's own runs.
        /// </summary>
        private readonly string output = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");

        private int RunHost(out string printed, out string errors, params string[] settings)
        {
            string input = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
            using (Bitmap picture = new Bitmap(40, 30))
            {
                using (Graphics g = Graphics.FromImage(picture))
                    g.Clear(Color.SteelBlue);
                picture.Save(input, ImageFormat.Png);
            }
            StringWriter outWriter = new StringWriter(), errorWriter = new StringWriter();
            TextWriter oldOut = Console.Out, oldError = Console.Error;
            // Main reports only by printing, so both writers are swapped out. The finally block
            // restores them even if Main throws, and then copies the captured text into the out
            // parameters.
            Console.SetOut(outWriter);
            Console.SetError(errorWriter);
            try
            {
                // The arguments follow Main's order: the plug-in DLL, the input, the output, then
                // an optional selection and the Name=value settings.
                return Host.Main(new[] { typeof(FacetPlugin).Assembly.Location, input, output }.Concat(settings).ToArray());
            }
            finally
            {
                Console.SetOut(oldOut);
                Console.SetError(oldError);
                printed = outWriter.ToString();
                errors = errorWriter.ToString();
            }
        }

        [Fact]
        public void ListsTheEffectAndShowsItsDialog()
        {
            // The word "5,5,30,20" contains no '=', so Main takes it as the selection. Shading=40
            // must then be accepted for Main to return 0.
            Assert.Equal(0, RunHost(out string printed, out _, "5,5,30,20", "Shading=40"));

            Assert.Contains("Effect: Iterative lines > Cuboids, icon 16x16", printed);
            Assert.Contains("Support info (Cuboids): Cuboids 1.0.0.0 by Sample Studio, Copyright © Sample Studio 2015", printed);
            // The expected title differs from effect.Name, which the host puts in the window
            // settings first, so it must come from the plug-in's own window customisation, padding
            // spaces included.
            Assert.Contains("Dialog: Cuboids                                   Sample Studio  March 2015", printed);
            Assert.Contains("Lightsrc: \"Light source (parallel light at edge)\" PanAndSlider, default 0,-1, range -2,-2 .. 2,2, picture underlay", printed);
            Assert.Contains("Nadir: \"Nadir (parallel projection at edge)\" PanAndSlider, default 0,1, range -2,-2 .. 2,2, picture underlay", printed);
            Assert.Contains("CHfromTone: \"Height from image tone\" CheckBox, default False", printed);
            // CreateDefaultConfigUI never assigns IncrementButton, so this line also shows that
            // the plug-in builds its own dialog description.
            Assert.Contains("ReSeed: \"Reseed\" IncrementButton, default 0, range 0 .. 255", printed);
            Assert.True(File.Exists(output));
        }

        [Fact]
        public void RefusesAValueOutsideASettingsRangeOrAnUnknownName()
        {
            // CubNum=20001 must fall outside CubNum's range. "0,2.5" puts the second coordinate
            // past the maximum of 2 shown for Lightsrc. Colour matches no property. Each case is
            // caught and stops Main with exit code 1.
            Assert.Equal(1, RunHost(out _, out string errors, "CubNum=20001"));
            Assert.Contains("refused: CubNum=20001", errors);
            Assert.Equal(1, RunHost(out _, out errors, "Lightsrc=0,2.5"));
            Assert.Contains("refused: Lightsrc=0,2.5", errors);
            Assert.Equal(1, RunHost(out _, out errors, "Colour=3"));
            Assert.Contains("Colour is not a setting of Cuboids", errors);
            // Every refusal returns before RenderEffect, so nothing is ever saved at the output
            // path.
            Assert.False(File.Exists(output));
        }
    }
}
