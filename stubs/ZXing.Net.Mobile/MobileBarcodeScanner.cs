// Stand-in for ZXing.Net.Mobile (not served by any registry here): the scanner asks on the console for the path of
// an image, reads its pixels with SkiaSharp and decodes the QR code in it with ZXing.Net; an empty line cancels (null).
using System;
using System.IO;
using System.Threading.Tasks;
using SkiaSharp;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanner
    {
        public string TopText { get; set; }

        public string BottomText { get; set; }

        public string CancelButtonText { get; set; }

        public string FlashButtonText { get; set; }

        public static void Initialize(object application)
        {
        }

        public Task<Result> Scan()
        {
            Console.WriteLine($"Scanner [{TopText}] path of the image to scan (empty line = {CancelButtonText ?? "cancel"})?");
            var path = Console.ReadLine()?.Trim().Trim('"');
            if (string.IsNullOrEmpty(path))
            {
                return Task.FromResult<Result>(null);
            }
            var result = Decode(path);
            if (result == null)
            {
                Console.WriteLine("Scanner: no QR code found in " + path);
            }
            return Task.FromResult(result);
        }

        private static Result Decode(string path)
        {
            if (!File.Exists(path))
            {
                return null;
            }
            using (var bitmap = SKBitmap.Decode(path))
            {
                if (bitmap == null)
                {
                    return null;
                }
                var pixels = bitmap.Pixels;
                var rgb = new byte[pixels.Length * 3];
                for (int i = 0; i < pixels.Length; i++)
                {
                    rgb[i * 3] = pixels[i].Red;
                    rgb[i * 3 + 1] = pixels[i].Green;
                    rgb[i * 3 + 2] = pixels[i].Blue;
                }
                var reader = new BarcodeReaderGeneric { AutoRotate = true };
                reader.Options.PossibleFormats = new[] { BarcodeFormat.QR_CODE };
                reader.Options.TryHarder = true;
                return reader.Decode(new RGBLuminanceSource(rgb, bitmap.Width, bitmap.Height, RGBLuminanceSource.BitmapFormat.RGB24));
            }
        }
    }
}

namespace ZXing.Net.Mobile.Forms.Android
{
    public static class Platform
    {
        public static void Init()
        {
        }
    }
}

namespace ZXing.Net.Mobile.Android
{
    public static class PermissionsHandler
    {
        // The console scanner needs no camera permission, so there is no pending request to complete.
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, object grantResults)
        {
        }
    }
}
