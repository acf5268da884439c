// Stand-in for the PaintDotNet editor's base types, which no registry serves: only the members that
// the plug-in and the stand-in host program call.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace PaintDotNet
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PluginSupportInfoAttribute : Attribute
    {
        public PluginSupportInfoAttribute(Type type)
        {
            Type = type;
        }

        public Type Type { get; }

        public string DisplayName { get; set; }
    }

    public interface IPluginSupportInfo
    {
        string Author { get; }
        string Copyright { get; }
        string DisplayName { get; }
        Version Version { get; }
        Uri WebsiteUri { get; }
    }

    public struct Pair<T, U>
    {
        public Pair(T first, U second)
        {
            First = first;
            Second = second;
        }

        public T First { get; }

        public U Second { get; }
    }

    public static class Pair
    {
        public static Pair<T, U> Create<T, U>(T first, U second)
        {
            return new Pair<T, U>(first, second);
        }
    }

    /// <summary>
    /// A pixel as Format32bppArgb lays it out in memory: blue, green, red, alpha.
    /// </summary>
    public struct ColorBgra
    {
        public byte B;
        public byte G;
        public byte R;
        public byte A;

        public static ColorBgra Transparent
        {
            get { return default(ColorBgra); }
        }

        public static ColorBgra FromBgra(byte b, byte g, byte r, byte a)
        {
            return new ColorBgra { B = b, G = g, R = r, A = a };
        }

        public static ColorBgra FromBgraClamped(int b, int g, int r, int a)
        {
            return FromBgra(Int32Util.ClampToByte(b), Int32Util.ClampToByte(g), Int32Util.ClampToByte(r), Int32Util.ClampToByte(a));
        }

        public static explicit operator Color(ColorBgra color)
        {
            return Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        internal static ColorBgra FromInt32(int bgra)
        {
            return FromBgra((byte)bgra, (byte)(bgra >> 8), (byte)(bgra >> 16), (byte)(bgra >> 24));
        }

        internal int ToInt32()
        {
            return B | (G << 8) | (R << 16) | (A << 24);
        }
    }

    public static class Int32Util
    {
        public static byte ClampToByte(int value)
        {
            return (byte)Math.Max(0, Math.Min(255, value));
        }
    }

    public abstract class UserBlendOp
    {
        /// <summary>
        /// Blends rhs onto lhs and composites the result by rhs's alpha.
        /// </summary>
        public abstract ColorBgra Apply(ColorBgra lhs, ColorBgra rhs);
    }

    public static class UserBlendOps
    {
        public sealed class OverlayBlendOp : UserBlendOp
        {
            public override ColorBgra Apply(ColorBgra lhs, ColorBgra rhs)
            {
                double la = lhs.A / 255.0;
                double ra = rhs.A / 255.0;
                double a = ra + la * (1 - ra);
                if (a == 0)
                {
                    return ColorBgra.Transparent;
                }
                Func<byte, byte, int> channel = (l, r) =>
                {
                    // The overlay of the upper colour on the lower one, weighted where both are present.
                    double blend = l < 128 ? 2.0 * l * r / 255 : 255 - 2.0 * (255 - l) * (255 - r) / 255;
                    return (int)Math.Round((ra * (1 - la) * r + ra * la * blend + (1 - ra) * la * l) / a);
                };
                return ColorBgra.FromBgraClamped(channel(lhs.B, rhs.B), channel(lhs.G, rhs.G), channel(lhs.R, rhs.R), (int)Math.Round(a * 255));
            }
        }
    }

    /// <summary>
    /// Pixels held in unmanaged memory, with one Bitmap over that memory that GDI+ draws into. Mono's
    /// GDI+ keeps what it draws in a shadow copy that it writes back only while the bitmap is locked,
    /// so the surface reads and writes its pixels under a lock.
    /// </summary>
    public sealed class Surface : IDisposable
    {
        private IntPtr scan0;
        private readonly Bitmap bitmap;

        public Surface(int width, int height)
        {
            Width = width;
            Height = height;
            scan0 = Marshal.AllocHGlobal(width * height * 4);
            bitmap = new Bitmap(width, height, width * 4, PixelFormat.Format32bppArgb, scan0);
            Clear(Bounds, ColorBgra.Transparent);
        }

        public int Width { get; }

        public int Height { get; }

        public Rectangle Bounds
        {
            get { return new Rectangle(0, 0, Width, Height); }
        }

        private ColorBgra this[int x, int y]
        {
            get { return ColorBgra.FromInt32(Marshal.ReadInt32(scan0, (y * Width + x) * 4)); }
            set { Marshal.WriteInt32(scan0, (y * Width + x) * 4, value.ToInt32()); }
        }

        private void Locked(Action access)
        {
            BitmapData data = bitmap.LockBits(Bounds, ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            try
            {
                access();
            }
            finally
            {
                bitmap.UnlockBits(data);
            }
        }

        public void Clear(Rectangle rect, ColorBgra color)
        {
            rect.Intersect(Bounds);
            Locked(() =>
            {
                for (int y = rect.Top; y < rect.Bottom; y++)
                    for (int x = rect.Left; x < rect.Right; x++)
                        this[x, y] = color;
            });
        }

        /// <summary>
        /// Copies rois[startIndex .. startIndex + length - 1] of source into the same places here.
        /// </summary>
        public void CopySurface(Surface source, Rectangle[] rois, int startIndex, int length)
        {
            source.Locked(() => Locked(() =>
            {
                for (int i = startIndex; i < startIndex + length; i++)
                {
                    Rectangle rect = Rectangle.Intersect(Rectangle.Intersect(rois[i], Bounds), source.Bounds);
                    for (int y = rect.Top; y < rect.Bottom; y++)
                        for (int x = rect.Left; x < rect.Right; x++)
                            this[x, y] = source[x, y];
                }
            }));
        }

        /// <summary>
        /// Interpolates the four pixels around (x, y), the coordinates clamped to the surface.
        /// </summary>
        public ColorBgra GetBilinearSampleClamped(float x, float y)
        {
            x = Math.Max(0, Math.Min(Width - 1, x));
            y = Math.Max(0, Math.Min(Height - 1, y));
            int x0 = (int)x, y0 = (int)y;
            int x1 = Math.Min(x0 + 1, Width - 1), y1 = Math.Min(y0 + 1, Height - 1);
            float fx = x - x0, fy = y - y0;
            ColorBgra c00 = default(ColorBgra), c10 = c00, c01 = c00, c11 = c00;
            Locked(() =>
            {
                c00 = this[x0, y0];
                c10 = this[x1, y0];
                c01 = this[x0, y1];
                c11 = this[x1, y1];
            });
            Func<byte, byte, byte, byte, int> lerp = (p00, p10, p01, p11) =>
                (int)Math.Round((p00 * (1 - fx) + p10 * fx) * (1 - fy) + (p01 * (1 - fx) + p11 * fx) * fy);
            return ColorBgra.FromBgraClamped(lerp(c00.B, c10.B, c01.B, c11.B), lerp(c00.G, c10.G, c01.G, c11.G),
                lerp(c00.R, c10.R, c01.R, c11.R), lerp(c00.A, c10.A, c01.A, c11.A));
        }

        /// <summary>
        /// The Bitmap over this surface's own memory: what is drawn on it lands in the surface. The
        /// surface owns it.
        /// </summary>
        public Bitmap CreateAliasedBitmap()
        {
            return bitmap;
        }

        public void Dispose()
        {
            bitmap.Dispose();
            Marshal.FreeHGlobal(scan0);
            scan0 = IntPtr.Zero;
        }
    }

    public sealed class RenderArgs : IDisposable
    {
        private Graphics graphics;

        public RenderArgs(Surface surface)
        {
            Surface = surface;
        }

        public Surface Surface { get; }

        public Graphics Graphics
        {
            get { return graphics ?? (graphics = Graphics.FromImage(Surface.CreateAliasedBitmap())); }
        }

        // The bitmap belongs to the surface, so only the Graphics is released here.
        public void Dispose()
        {
            graphics?.Dispose();
        }
    }

    public sealed class PdnRegion
    {
        private readonly Rectangle bounds;

        public PdnRegion(Rectangle bounds)
        {
            this.bounds = bounds;
        }

        public Rectangle GetBoundsInt()
        {
            return bounds;
        }
    }
}
