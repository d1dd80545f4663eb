// Stand-in for Mono.Android's graphics (Android.Graphics, Android.Graphics.Drawables): colours, and bitmaps with real
// pixels decoded and encoded as JPEG/PNG by StbImageSharp and StbImageWriteSharp; typefaces are names only.
// Android.Media and Android.Icu.Util, which the app imports without using, hold one small type each.
using System;
using System.Globalization;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace Android.Graphics
{
    public struct Color
    {
        readonly int argb;
        public Color(int argb) { this.argb = argb; }
        public Color(byte r, byte g, byte b, byte a = 255) { argb = a << 24 | r << 16 | g << 8 | b; }

        public byte A => (byte)(argb >> 24);
        public byte R => (byte)(argb >> 16);
        public byte G => (byte)(argb >> 8);
        public byte B => (byte)argb;
        public int ToArgb() => argb;

        public static Color Black => new Color(unchecked((int)0xff000000));
        public static Color Rgb(int red, int green, int blue) => new Color((byte)red, (byte)green, (byte)blue);

        // "#RRGGBB" or "#AARRGGBB" (and the short "#RGB", "#ARGB" of resource files).
        public static Color ParseColor(string colorString)
        {
            // Android's parseColor needs the '#', takes only "#RRGGBB" and "#AARRGGBB" and also
            // knows names such as "red". This stub drops spaces and any '#' and also takes "#RGB"
            // and "#ARGB". It reads a name as hex, so "red" throws while "bad" gives #ffbbaadd.
            var hex = colorString.Trim().TrimStart('#');
            if (hex.Length == 3 || hex.Length == 4) hex = string.Concat(System.Linq.Enumerable.Select(hex, c => new string(c, 2)));
            if (hex.Length == 6) hex = "ff" + hex;
            if (hex.Length != 8 || !uint.TryParse(hex, NumberStyles.HexNumber, null, out var v))
                throw new ArgumentException("Unknown color: " + colorString);
            return new Color(unchecked((int)v));
        }
    }

    public class Rect : Java.Lang.Object
    {
        public int Left, Top, Right, Bottom;
        public void Set(int left, int top, int right, int bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
    }

    public class Point : Java.Lang.Object
    {
        public Point(int x, int y) { X = x; Y = y; }
        public int X { get; set; }
        public int Y { get; set; }
    }

    public class Typeface : Java.Lang.Object
    {
        readonly string name;
        Typeface(string name) { this.name = name; }
        public static Typeface DefaultBold { get; } = new Typeface("sans-serif-bold");
        public override string ToString() => name;
    }

    // A bitmap of ARGB pixels.
    public sealed class Bitmap : Java.Lang.Object
    {
        public enum CompressFormat { Jpeg, Png }

        internal readonly int[] Pixels;
        internal Bitmap(int width, int height, int[] pixels) { Width = width; Height = height; Pixels = pixels; }

        public int Width { get; }
        public int Height { get; }

        public int GetPixel(int x, int y)
        {
            if (x < 0 || y < 0 || x >= Width || y >= Height) throw new ArgumentException("x and y must be within the bitmap");
            return Pixels[y * Width + x];
        }

        /// <summary>
        /// Gives true or throws, where Android returns false when it cannot write; quality counts
        /// only for JPEG, as on Android.
        /// </summary>
        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            var bytes = new byte[Width * Height * 4];
            for (int i = 0; i < Pixels.Length; i++)
            {
                var c = new Color(Pixels[i]);
                bytes[4 * i] = c.R; bytes[4 * i + 1] = c.G; bytes[4 * i + 2] = c.B; bytes[4 * i + 3] = c.A;
            }
            var writer = new ImageWriter();
            if (format == CompressFormat.Png) writer.WritePng(bytes, Width, Height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
            else writer.WriteJpg(bytes, Width, Height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream, quality);
            return true;
        }
    }

    public class BitmapFactory : Java.Lang.Object
    {
        public class Options : Java.Lang.Object
        {
            public bool InJustDecodeBounds { get; set; }
            public int InSampleSize { get; set; }
            public int OutWidth { get; set; }
            public int OutHeight { get; set; }
        }

        public static Bitmap DecodeFile(string pathName, Options opts) => File.Exists(pathName) ? Decode(File.ReadAllBytes(pathName), opts) : null;

        /// <summary>
        /// outPadding is ignored here; Android fills it with the nine-patch padding, or with -1s
        /// when there is none.
        /// </summary>
        public static Bitmap DecodeStream(Stream stream, Rect outPadding, Options opts)
        {
            var ms = new MemoryStream();
            stream.CopyTo(ms);
            return Decode(ms.ToArray(), opts);
        }

        public static Bitmap DecodeByteArray(byte[] data, int offset, int length) => DecodeByteArray(data, offset, length, null);
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length, Options opts) =>
            Decode(new ArraySegment<byte>(data, offset, length).ToArray(), opts);

        /// <summary>
        /// Only JPEG, PNG, GIF and BMP are recognised, by their first two bytes, so WebP gives null
        /// here, unlike Android, which decodes it.
        /// </summary>
        static string Mime(byte[] b) =>
            b.Length > 3 && b[0] == 0xff && b[1] == 0xd8 ? "image/jpeg" :
            b.Length > 3 && b[0] == 0x89 && b[1] == 'P' ? "image/png" :
            b.Length > 3 && b[0] == 'G' && b[1] == 'I' ? "image/gif" :
            b.Length > 3 && b[0] == 'B' && b[1] == 'M' ? "image/bmp" : null;

        // Decodes the image, keeping one pixel in InSampleSize (rounded down to a power of 2) each way.
        static Bitmap Decode(byte[] bytes, Options opts)
        {
            var info = Mime(bytes) == null ? null : ImageInfo.FromStream(new MemoryStream(bytes));
            if (opts != null) { opts.OutWidth = -1; opts.OutHeight = -1; }
            if (info == null) return null;
            int sample = 1;
            while (opts != null && sample * 2 <= opts.InSampleSize) sample *= 2;
            int width = Math.Max(1, info.Value.Width / sample), height = Math.Max(1, info.Value.Height / sample);
            if (opts != null) { opts.OutWidth = width; opts.OutHeight = height; }
            if (opts != null && opts.InJustDecodeBounds) return null;
            ImageResult image;
            try { image = ImageResult.FromMemory(bytes, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (System.Exception) { return null; }
            var pixels = new int[width * height];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    int i = 4 * ((y * sample) * image.Width + x * sample);
                    pixels[y * width + x] = new Color(image.Data[i], image.Data[i + 1], image.Data[i + 2], image.Data[i + 3]).ToArgb();
                }
            return new Bitmap(width, height, pixels);
        }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object { }
}

namespace Android.Media
{
    // The app imports this namespace for its notification sounds and plays none.
    public class RingtoneManager : Java.Lang.Object { }
}

namespace Android.Icu.Util
{
    // The app imports this namespace and uses none of it.
    public class Calendar : Java.Lang.Object { }
}
