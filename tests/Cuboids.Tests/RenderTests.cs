/*
 * Checks what FacetPlugin draws by calling Host.RenderEffect directly, the same pass the host
 * program uses, and comparing the rendered pixels. Render builds a fresh solid source, sets the
 * given properties and returns the destination surface. Pixels reads any rectangle back through
 * the surface's bitmap. The tests compare those pixel arrays across renders with different
 * settings, or against the picture's colour, or check single pixels' alpha.
 */
using System.Drawing;
using System.Linq;
using CuboidsEffect;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.PropertySystem;
using Xunit;
using Names = CuboidsEffect.FacetPlugin.PropertyNames;

namespace Cuboids.Tests
{
    /// <summary>
    /// Renders of FacetPlugin as the host program joins it, on an 80×80 picture of one colour with the
    /// selection at (8, 8, 64, 64).
    /// </summary>
    public class RenderTests
    {
        private static readonly Rectangle Selection = new Rectangle(8, 8, 64, 64);

        // 16 cuboids in 64×64 make 16-pixel cells, so the boxes sit on whole pixels and the block of
        // one box repeats at the next box wherever light and nadir are parallel.
        private static readonly (Names, object)[] Grid = { (Names.CubNum, 16) };

        /// <summary>
        /// xUnit creates a new class instance per test, so the cancel request in one test cannot
        /// leak into another. All renders within one test share this effect.
        /// </summary>
        private readonly FacetPlugin effect = new FacetPlugin();

        private Surface Render(Color picture, params (Names Name, object Value)[] settings)
        {
            Surface source = new Surface(80, 80);
            using (Graphics g = new RenderArgs(source).Graphics)
                g.Clear(picture);
            // RenderEffect takes the source surface and the selection from these parameters, so
            // they must be set before it runs.
            effect.EnvironmentParameters = new EffectEnvironmentParameters(source, Selection);
            PropertyCollection props = effect.CreatePropertyCollection();
            foreach (var setting in settings)
                props[setting.Name].Value = setting.Value;
            return Host.RenderEffect(effect, props);
        }

        private static Color[] Pixels(Surface surface, Rectangle rect)
        {
            // The aliased bitmap sits over the surface's own memory, so GetPixel sees the rendered
            // pixels. The array runs row by row, so index i lies at (rect.Left + i % rect.Width,
            // rect.Top + i / rect.Height's width).
            Bitmap bitmap = surface.CreateAliasedBitmap();
            return Enumerable.Range(rect.Top, rect.Height).SelectMany(y => Enumerable.Range(rect.Left, rect.Width).Select(x => bitmap.GetPixel(x, y))).ToArray();
        }

        private static bool BoxesRepeat(Surface surface)
        {
            // The selection starts at 8 and cells are 16 wide, so (24, 24) and (40, 40) are the
            // origins of the second and third cells on the diagonal: 8 + 16 = 24 and 24 + 16 = 40.
            return Pixels(surface, new Rectangle(24, 24, 16, 16)).SequenceEqual(Pixels(surface, new Rectangle(40, 40, 16, 16)));
        }

        [Fact]
        public void DrawsBoxesWithGapsInsideTheSelectionOnly()
        {
            Color picture = Color.FromArgb(255, 90, 140, 200);
            Surface dest = Render(picture, Grid);
            Color[] all = Pixels(dest, new Rectangle(0, 0, 80, 80));
            Color[] inside = Pixels(dest, Selection);

            // Over the whole 80×80 picture, index i is the pixel (i % 80, i / 80). Every pixel
            // outside the selection must still equal the source, because the destination starts as
            // a copy of it.
            Assert.All(all.Where((c, i) => !Selection.Contains(i % 80, i / 80)), c => Assert.Equal(picture, c));
            // Transparent pixels inside the selection are the gaps between boxes. Opaque pixels
            // that differ from the picture are drawn faces or edges.
            Assert.Contains(inside, c => c.A == 0);
            Assert.Contains(inside, c => c.A == 255 && c != picture);
        }

        [Fact]
        public void TheSameSeedDrawsTheSameBoxesAndAnotherSeedOthers()
        {
            (Names, object) scatter = (Names.PosRand, 60.0);
            // PosRand scatters the boxes, yet two renders with the default seed must match pixel
            // for pixel, while ReSeed=1 must change them.
            Color[] first = Pixels(Render(Color.Gray, scatter), Selection);

            Assert.Equal(first, Pixels(Render(Color.Gray, scatter), Selection));
            Assert.NotEqual(first, Pixels(Render(Color.Gray, scatter, (Names.ReSeed, 1)), Selection));
        }

        [Fact]
        public void LightAndNadirAtAPointVaryAcrossThePictureAndAtTwoAreParallel()
        {
            (Names, object) parallelLight = (Names.Lightsrc, Pair.Create(2.0, 0.0));
            (Names, object) parallelNadir = (Names.Nadir, Pair.Create(0.0, 2.0));

            // (2, 0) and (0, 2) lie on the edge of the -2..2 range, which the dialog labels call
            // parallel. Neighbouring boxes come out identical only when both are parallel. Leaving
            // either one at its default makes them differ.
            Assert.True(BoxesRepeat(Render(Color.Gray, Grid.Concat(new[] { parallelLight, parallelNadir }).ToArray())));
            Assert.False(BoxesRepeat(Render(Color.Gray, Grid.Concat(new[] { parallelNadir }).ToArray())));
            Assert.False(BoxesRepeat(Render(Color.Gray, Grid.Concat(new[] { parallelLight }).ToArray())));
        }

        [Fact]
        public void PositiveShadingMixesNegativeOverlaysAndZeroKeepsThePicturesColour()
        {
            Color picture = Color.FromArgb(255, 200, 100, 50);
            // Shading 40 must change some opaque pixels away from the picture's colour, and -40
            // must give a different render from 40.
            Color[] mixed = Pixels(Render(picture, (Names.Shading, 40.0)), Selection);
            Color[] overlaid = Pixels(Render(picture, (Names.Shading, -40.0)), Selection);

            Assert.Contains(mixed, c => c.A == 255 && c != picture);
            Assert.NotEqual(mixed, overlaid);
            // Antialiased edges that overlap may round a channel by one.
            Assert.All(Pixels(Render(picture, (Names.Shading, 0.0)), Selection).Where(c => c.A == 255),
                c => Assert.True(new[] { c.R - picture.R, c.G - picture.G, c.B - picture.B }.All(d => d >= -1 && d <= 1), c.ToString()));
        }

        [Fact]
        public void FaceOpacityZeroDrawsOnlyTheOutlines()
        {
            (Names, object) parallelNadir = (Names.Nadir, Pair.Create(0.0, 2.0));
            // Trans is set with an int, so its property must hold int values. A double would be
            // refused by the setter.
            Surface outlines = Render(Color.Gray, Grid.Concat(new[] { parallelNadir, (Names.Trans, (object)0) }).ToArray());

            // The top face of the box at (32, 32) leans 6 pixels up, to rows 20..32, and (32, 23) lies on no edge.
            Rectangle topFace = new Rectangle(32, 23, 1, 1);
            Assert.Equal(0, Pixels(outlines, topFace)[0].A);
            // The same pixel is opaque when faces are drawn but transparent at opacity 0, so the
            // fill alone covers it.
            Assert.Equal(255, Pixels(Render(Color.Gray, Grid.Concat(new[] { parallelNadir }).ToArray()), topFace)[0].A);
            Assert.Contains(Pixels(outlines, Selection), c => c.A == 255);
        }

        [Fact]
        public void HeightFromToneMakesBoxesFlatOnABlackPicture()
        {
            (Names, object) parallelNadir = (Names.Nadir, Pair.Create(0.0, 2.0));
            // Between the box at (32, 32), 12 pixels high, and the one above it, where a tall box's top face leans.
            Rectangle gapAboveBox = new Rectangle(32, 24, 1, 1);

            // On black, the default height makes the top face of a tall box cover this point. With
            // CHfromTone set, the black tone leaves the box flat, and the point stays a
            // transparent gap.
            Assert.Equal(255, Pixels(Render(Color.Black, Grid.Concat(new[] { parallelNadir }).ToArray()), gapAboveBox)[0].A);
            Assert.Equal(0, Pixels(Render(Color.Black, Grid.Concat(new[] { parallelNadir, (Names.CHfromTone, (object)true) }).ToArray()), gapAboveBox)[0].A);
        }

        [Fact]
        public void ACancelBeforeTheRenderLeavesTheSelectionClearedAndUndrawn()
        {
            // The cancel is requested before rendering. The selection's pixels, copied from the
            // gray source, still end up transparent, so the effect clears them while drawing no
            // box.
            effect.SignalCancelRequest();
            Surface dest = Render(Color.Gray);

            Assert.All(Pixels(dest, Selection), c => Assert.Equal(0, c.A));
            // ToArgb is compared because Color.Gray is a named colour, and Color equality also
            // compares names, whereas GetPixel returns an unnamed colour.
            Assert.Equal(Color.Gray.ToArgb(), Pixels(dest, new Rectangle(0, 0, 1, 1))[0].ToArgb());
        }

        [Fact]
        public void EachBoxSettingChangesTheDrawnBoxes()
        {
            // Each setting is applied alone and compared with the default render. Every listed
            // value must change at least one pixel of the selection, so none of these settings is
            // without effect.
            Color[] plain = Pixels(Render(Color.Gray), Selection);
            (Names, object)[] settings =
            {
                (Names.CubNum, 60), (Names.Cubsize, 0.0), (Names.WTrat, 50.0), (Names.SizeRand, 50.0), (Names.WTrand, 50.0),
                (Names.PosRand, 50.0), (Names.CubHite, 100.0), (Names.CubHiteRand, 50.0)
            };

            Assert.All(settings, setting => Assert.NotEqual(plain, Pixels(Render(Color.Gray, setting), Selection)));
        }
    }
}
