// Stand-in for Mono.Android's Android.Graphics: Color, and a Bitmap of ARGB pixels that Compress
// encodes as a real PNG through SkiaSharp.
using System;
using System.IO;
using System.Runtime.InteropServices;
using SkiaSharp;

namespace Android.Graphics
{
    public struct Color
    {
        readonly int argb;

        public Color(int argb) { this.argb = argb; }

        public static Color Red => new Color(unchecked((int)0xFFFF0000));

        public int ToArgb() => argb;
    }

    public class Bitmap : Java.Lang.Object
    {
        public enum Config
        {
            Argb8888,
        }

        public enum CompressFormat
        {
            Png,
        }

        readonly int[] pixels;

        Bitmap(int width, int height)
        {
            Width = width;
            Height = height;
            pixels = new int[width * height];
        }

        public int Width { get; }

        public int Height { get; }

        public static Bitmap CreateBitmap(int width, int height, Config config) => new Bitmap(width, height);

        // Colours are 0xAARRGGBB, row after row, stride ints apart, as on Android.
        public void SetPixels(int[] pixels, int offset, int stride, int x, int y, int width, int height)
        {
            if (x < 0 || y < 0 || x + width > Width || y + height > Height)
                throw new ArgumentException("the rectangle is outside the bitmap");
            for (int row = 0; row < height; row++)
                Array.Copy(pixels, offset + row * stride, this.pixels, (y + row) * Width + x, width);
        }

        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            // Little-endian 0xAARRGGBB ints lie in memory as B, G, R, A: Skia's Bgra8888.
            using (var bitmap = new SKBitmap(new SKImageInfo(Width, Height, SKColorType.Bgra8888, SKAlphaType.Unpremul)))
            {
                Marshal.Copy(pixels, 0, bitmap.GetPixels(), pixels.Length);
                return bitmap.Encode(stream, SKEncodedImageFormat.Png, quality);
            }
        }
    }
}
