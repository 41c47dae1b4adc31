using System;
using System.IO;
using Android.Graphics;
using SoldaVo.Droid.Services;
using SoldaVo.Services;
using Xamarin.Forms;
using ZXing;
using ZXing.Common;
using ZXing.Rendering;

[assembly: Dependency(typeof(QRServices))]
namespace SoldaVo.Droid.Services
{
    public class QRServices : IQRServices
    {
        public ImageSource QR(string text, int width, int height, int margin)
        {
            var writer = new BarcodeWriterPixelData
            {
                Format = BarcodeFormat.QR_CODE,
                Options = new EncodingOptions
                {
                    Width = width,
                    Height = height,
                    Margin = margin
                }
            };
            PixelData pixelData = writer.Write(text);

            // ZXing gives BGRA bytes, which read as little-endian ints are Android's ARGB pixels
            int[] pixels = new int[pixelData.Width * pixelData.Height];
            Buffer.BlockCopy(pixelData.Pixels, 0, pixels, 0, pixelData.Pixels.Length);

            Bitmap bitmap = Bitmap.CreateBitmap(pixelData.Width, pixelData.Height, Bitmap.Config.Argb8888);
            bitmap.SetPixels(pixels, 0, pixelData.Width, 0, 0, pixelData.Width, pixelData.Height);

            byte[] png;
            using (var stream = new MemoryStream())
            {
                bitmap.Compress(Bitmap.CompressFormat.Png, 100, stream);
                png = stream.ToArray();
            }

            return ImageSource.FromStream(() => new MemoryStream(png));
        }
    }
}
