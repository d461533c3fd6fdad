/*
 * Decodes a barcode from an image file on disk and returns its text. The image is loaded as an
 * Android bitmap, its pixels are copied out and repacked as RGB bytes, and the bytes are handed to
 * ZXing's multi-format reader. The assembly attribute registers the class with the Xamarin.Forms
 * dependency service, so shared code can resolve it as IBarcodeService. An exception raised in
 * these steps is logged through the log data store and then thrown again to the caller.
 */
using Android.Graphics;
using TellaNia.App.Phone.Datastore;
using TellaNia.App.Phone.Droid;
using TellaNia.App.Phone.Models;
using TellaNia.App.Phone.Services;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using ZXing;

[assembly: Dependency(typeof(BarcodeService))]

namespace TellaNia.App.Phone.Droid
{
    public class BarcodeService : IBarcodeService
    {
        protected ILogDataStore<Log> LogDataStore => DependencyService.Get<ILogDataStore<Log>>();

        public string ReadQrCodeFromFile(string file)
        {
            try
            {
                Bitmap bitmap = BitmapFactory.DecodeFile(file);
                int bitmapWidth = bitmap.Width;
                int bitmapHeight = bitmap.Height;
                var intPixels = new int[bitmapWidth * bitmapHeight];

                bitmap.GetPixels(intPixels, 0, bitmapWidth, 0, 0, bitmapWidth, bitmapHeight);
                // The pixels are copied, so the native bitmap memory is freed at once.
                bitmap.Recycle();

                // Each ARGB int becomes three bytes in R, G, B order, and alpha is dropped. A 2x2
                // image gives 12 bytes, which is width * height * 3.
                var floatPixels = new List<byte>();

                foreach (var pixel in intPixels)
                {
                    var c = new Android.Graphics.Color(pixel);

                    floatPixels.Add(c.R);
                    floatPixels.Add(c.G);
                    floatPixels.Add(c.B);
                }

                var source = new RGBLuminanceSource(floatPixels.ToArray(), bitmapWidth, bitmapHeight);
                // The hybrid binarizer turns luminance into black and white using local
                // thresholds, so unevenly lit photos can still decode.
                var binarizer = new ZXing.Common.HybridBinarizer(source);
                var binarBitmap = new BinaryBitmap(binarizer);

                // The multi-format reader tries each format ZXing supports, not only QR codes.
                var reader = new MultiFormatReader();
                var result = reader.decode(binarBitmap);

                return result.Text;
            }
            catch (Exception ex)
            {
                LogDataStore.AddLogAsync(new Log(ex));

                throw ex;
            }
        }
    }
}
