// Stand-in for the Android framework (the phone): colours, bitmaps that hold pixels, a canvas and a
// paint that measure and draw text plainly (fixed-pitch cells), drawables, and GL texture upload.
using System;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;
using Android.Content.Res;

namespace Android.Graphics
{
    public struct Color
    {
        public Color(int r, int g, int b, int a = 255)
        {
            R = (byte)r;
            G = (byte)g;
            B = (byte)b;
            A = (byte)a;
        }

        public byte R { get; }
        public byte G { get; }
        public byte B { get; }
        public byte A { get; }

        public static Color White => new Color(255, 255, 255);
        public static Color Black => new Color(0, 0, 0);

        public static Color Rgb(int red, int green, int blue)
        {
            return new Color(red, green, blue);
        }

        public int ToArgb() => (A << 24) | (R << 16) | (G << 8) | B;
    }

    [Flags]
    public enum PaintFlags
    {
        UnderlineText = 0x8
    }

    public class Typeface
    {
        public static Typeface DefaultBold { get; } = new Typeface();
    }

    public class Rect
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    }

    public class PointF
    {
        public float X;
        public float Y;

        public PointF(float x, float y)
        {
            X = x;
            Y = y;
        }
    }

    /// <summary>
    /// Text style and colour. Text is measured as fixed-pitch: each character is 0.6 of the text
    /// size wide, 0.8 above the baseline and 0.2 below it.
    /// </summary>
    public class Paint
    {
        public const float Advance = 0.6f;
        public const float Ascent = 0.8f;
        public const float Descent = 0.2f;

        public float TextSize { get; set; }
        public bool AntiAlias { get; set; }
        public Align TextAlign { get; set; }
        public Style PaintStyle { get; private set; }
        public int Argb { get; private set; } = unchecked((int)0xFF000000);

        public void SetStyle(Style style)
        {
            PaintStyle = style;
        }

        public void SetARGB(int a, int r, int g, int b)
        {
            Argb = (a << 24) | (r << 16) | (g << 8) | b;
        }

        public float MeasureText(string text)
        {
            return text.Length * TextSize * Advance;
        }

        public void GetTextBounds(string text, int start, int end, Rect bounds)
        {
            var empty = end <= start;
            bounds.Left = 0;
            bounds.Right = empty ? 0 : (int)Math.Ceiling((end - start) * TextSize * Advance);
            bounds.Top = empty ? 0 : -(int)Math.Ceiling(TextSize * Ascent);
            bounds.Bottom = empty ? 0 : (int)Math.Ceiling(TextSize * Descent);
        }

        public enum Style
        {
            Fill,
            Stroke,
            FillAndStroke
        }

        public enum Align
        {
            Left,
            Center,
            Right
        }
    }

    /// <summary>
    /// Pixels in memory, laid out as the config says: ARGB_8888 as R, G, B, A bytes, ARGB_4444 as
    /// one 16-bit word of R, G, B, A nibbles.
    /// </summary>
    public class Bitmap : Java.Lang.Object
    {
        private byte[] _pixels;
        private GCHandle _lock;

        private Bitmap(int width, int height, Config config)
        {
            Width = width;
            Height = height;
            BitmapConfig = config;
            RowBytes = width * (config == Config.Argb8888 ? 4 : 2);
            _pixels = new byte[RowBytes * height];
        }

        public int Width { get; }
        public int Height { get; }
        public int RowBytes { get; }
        public Config BitmapConfig { get; }
        public bool IsRecycled => _pixels == null;

        public static Bitmap CreateBitmap(int width, int height, Config config)
        {
            if (width <= 0 || height <= 0)
            {
                throw new ArgumentException("width and height must be > 0");
            }
            return new Bitmap(width, height, config);
        }

        public int GetPixel(int x, int y)
        {
            // Unlike Android, which throws IllegalArgumentException for an x or y outside the
            // bitmap, there is no bounds check here. An x past the width reads the next row, and
            // an offset past the end throws IndexOutOfRangeException. A recycled bitmap gives
            // NullReferenceException instead of Android's IllegalStateException.
            var at = y * RowBytes + x * (BitmapConfig == Config.Argb8888 ? 4 : 2);
            if (BitmapConfig == Config.Argb8888)
            {
                return (_pixels[at + 3] << 24) | (_pixels[at] << 16) | (_pixels[at + 1] << 8) | _pixels[at + 2];
            }
            var word = _pixels[at] | (_pixels[at + 1] << 8);
            int Nibble(int shift) => ((word >> shift) & 0xF) * 17;
            return (Nibble(0) << 24) | (Nibble(12) << 16) | (Nibble(8) << 8) | Nibble(4);
        }

        public void SetPixel(int x, int y, int color)
        {
            // There is no bounds check here either. Android refuses to write to an immutable
            // bitmap, but every bitmap this stub makes can be written, decoded ones included.
            var at = y * RowBytes + x * (BitmapConfig == Config.Argb8888 ? 4 : 2);
            byte a = (byte)(color >> 24), r = (byte)(color >> 16), g = (byte)(color >> 8), b = (byte)color;
            if (BitmapConfig == Config.Argb8888)
            {
                _pixels[at] = r;
                _pixels[at + 1] = g;
                _pixels[at + 2] = b;
                _pixels[at + 3] = a;
                return;
            }
            var word = ((r >> 4) << 12) | ((g >> 4) << 8) | ((b >> 4) << 4) | (a >> 4);
            _pixels[at] = (byte)word;
            _pixels[at + 1] = (byte)(word >> 8);
        }

        public void EraseColor(int c)
        {
            for (var y = 0; y < Height; y++)
            {
                for (var x = 0; x < Width; x++)
                {
                    SetPixel(x, y, c);
                }
            }
        }

        public void Recycle()
        {
            _pixels = null;
        }

        public void SetPixels(int[] pixels, int offset, int stride, int x, int y, int width, int height)
        {
            for (var row = 0; row < height; row++)
            {
                for (var col = 0; col < width; col++)
                {
                    SetPixel(x + col, y + row, pixels[offset + row * stride + col]);
                }
            }
        }

        public void CopyPixelsToBuffer(Java.Nio.Buffer dst)
        {
            dst.Put(_pixels);
        }

        public void CopyPixelsFromBuffer(Java.Nio.Buffer src)
        {
            src.Get(_pixels);
        }

        public IntPtr LockPixels()
        {
            _lock = GCHandle.Alloc(_pixels, GCHandleType.Pinned);
            return _lock.AddrOfPinnedObject();
        }

        public void UnlockPixels()
        {
            if (_lock.IsAllocated)
            {
                _lock.Free();
            }
        }

        /// <summary>
        /// Writes the pixels as an 8-bit RGBA PNG (the quality is for lossy formats only).
        /// </summary>
        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Optimal, true))
            {
                for (var y = 0; y < Height; y++)
                {
                    z.WriteByte(0);
                    for (var x = 0; x < Width; x++)
                    {
                        var c = GetPixel(x, y);
                        z.Write(new[] { (byte)(c >> 16), (byte)(c >> 8), (byte)c, (byte)(c >> 24) });
                    }
                }
            }
            var header = new byte[13];
            BigEndian(header, 0, Width);
            BigEndian(header, 4, Height);
            header[8] = 8;
            header[9] = 6;
            stream.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 });
            Chunk(stream, "IHDR", header);
            Chunk(stream, "IDAT", raw.ToArray());
            Chunk(stream, "IEND", Array.Empty<byte>());
            return true;
        }

        private static void BigEndian(byte[] into, int at, int value)
        {
            into[at] = (byte)(value >> 24);
            into[at + 1] = (byte)(value >> 16);
            into[at + 2] = (byte)(value >> 8);
            into[at + 3] = (byte)value;
        }

        private static void Chunk(Stream stream, string type, byte[] data)
        {
            var head = new byte[8];
            BigEndian(head, 0, data.Length);
            for (var i = 0; i < 4; i++)
            {
                head[4 + i] = (byte)type[i];
            }
            var crc = 0xFFFFFFFFu;
            foreach (var b in new ArraySegment<byte>(head, 4, 4))
            {
                crc = Crc(crc, b);
            }
            foreach (var b in data)
            {
                crc = Crc(crc, b);
            }
            var tail = new byte[4];
            BigEndian(tail, 0, (int)~crc);
            stream.Write(head);
            stream.Write(data);
            stream.Write(tail);
        }

        private static uint Crc(uint crc, byte b)
        {
            crc ^= b;
            for (var k = 0; k < 8; k++)
            {
                crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
            }
            return crc;
        }

        public enum Config
        {
            Argb4444,
            Argb8888
        }

        public enum CompressFormat
        {
            Png
        }
    }

    /// <summary>
    /// Decodes the app's drawables: the size comes from the PNG header, the pixels stay blank.
    /// </summary>
    public static class BitmapFactory
    {
        public static Bitmap DecodeResource(Resources res, int id)
        {
            // The Resources argument is ignored. Only PNG files are read: any other file, or one
            // shorter than 24 bytes, gives null, where Android decodes other formats too. Width
            // and height are taken from the header as stored, with none of the density scaling
            // Android applies to drawables.
            var file = Phone.Current.App.ResourceFile("Drawable", "drawable", id);
            if (file == null)
            {
                return null;
            }
            var head = new byte[24];
            using (var stream = File.OpenRead(file))
            {
                if (stream.Read(head, 0, head.Length) < head.Length || head[1] != 'P' || head[2] != 'N' || head[3] != 'G')
                {
                    return null;
                }
            }
            int At(int i) => (head[i] << 24) | (head[i + 1] << 16) | (head[i + 2] << 8) | head[i + 3];
            return Bitmap.CreateBitmap(At(16), At(20), Bitmap.Config.Argb8888);
        }
    }

    /// <summary>
    /// Draws onto a bitmap. Text is drawn plainly: each visible character fills its cell (see
    /// Paint) in the paint's colour.
    /// </summary>
    public class Canvas
    {
        private readonly Bitmap _bitmap;

        public Canvas(Bitmap bitmap)
        {
            _bitmap = bitmap;
        }

        public void DrawText(string text, float x, float y, Paint paint)
        {
            // The paint's alignment, style and underline flag are ignored, and text always starts
            // at x as with Align.Left. Each cell is filled from the ascent to the row above the
            // baseline, one pixel in from each side. With TextSize 20 and x = 0 the advance is 12,
            // so the first character fills columns 1 to 10 and, at y = 50, rows 34 to 49.
            var advance = paint.TextSize * Paint.Advance;
            var top = Math.Max(0, (int)(y - paint.TextSize * Paint.Ascent));
            var bottom = Math.Min(_bitmap.Height, (int)y);
            for (var i = 0; i < text.Length; i++)
            {
                if (char.IsWhiteSpace(text[i]))
                {
                    continue;
                }
                var left = Math.Max(0, (int)(x + i * advance + 1));
                var right = Math.Min(_bitmap.Width, (int)(x + (i + 1) * advance - 1));
                for (var py = top; py < bottom; py++)
                {
                    for (var px = left; px < right; px++)
                    {
                        _bitmap.SetPixel(px, py, paint.Argb);
                    }
                }
            }
        }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        /// <summary>
        /// The drawable resource it was read from (0 when made in code).
        /// </summary>
        public int ResourceId { get; internal set; }
    }

    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        public Bitmap Bitmap { get; }
    }
}

namespace Android.Text
{
    public class TextPaint : Android.Graphics.Paint
    {
    }
}

namespace Android.Opengl
{
    public static class GLUtils
    {
        /// <summary>
        /// Uploads a bitmap to the bound texture. There is no GPU, so only the bitmap is checked.
        /// </summary>
        public static void TexImage2D(int target, int level, Android.Graphics.Bitmap bitmap, int border)
        {
            if (bitmap == null || bitmap.IsRecycled)
            {
                throw new ArgumentNullException(nameof(bitmap), "texImage2D can't be used with a null or recycled Bitmap");
            }
        }
    }
}
