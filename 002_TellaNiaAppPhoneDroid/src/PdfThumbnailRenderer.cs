/*
 * Android renderer for PdfThumbnailView that draws the first page of a PDF as its picture. Changes
 * to the view's width, height or Path invalidate it, and the next DrawChild renders page one into
 * a bitmap with PdfRenderer. That step also sets the element's HeightRequest to half the bitmap
 * height and draws the bitmap at the top, centred horizontally. CreateImage returns null when the
 * file does not exist or has no pages, and nothing is drawn then. Exceptions raised while drawing
 * are swallowed.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Pdf;
using Android.OS;
using Android.Runtime;
using TellaNia.App.Phone.Droid;
using TellaNia.App.Phone.Views.Pdf;
using Java.IO;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(PdfThumbnailView), typeof(PdfThumbnailRenderer))]
namespace TellaNia.App.Phone.Droid
{
    public class PdfThumbnailRenderer : ImageRenderer
    {
        public PdfThumbnailRenderer(Context context) : base(context)
        {
        }

        /// <summary>
        /// scaling issue
        /// </summary>
        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            // Redraw when the view's size or PDF path changes so the thumbnail is placed against
            // the new width and shows the new file.
            if (e.PropertyName == VisualElement.HeightProperty.PropertyName || e.PropertyName == VisualElement.WidthProperty.PropertyName || e.PropertyName == PdfThumbnailView.PathProperty.PropertyName)
            {
                Invalidate();
            }
        }

        /// <summary>
        /// The PDF is opened and rendered again on every draw; nothing is cached between calls.
        /// </summary>
        protected override bool DrawChild(Android.Graphics.Canvas canvas, Android.Views.View child, long drawingTime)
        {
            bool drawn = false;

            try
            {
                // If Element is not a PdfThumbnailView, the null dereference below is caught by
                // the empty handler.
                PdfThumbnailView element = Element as PdfThumbnailView;

                Android.Graphics.Bitmap backgroundImage = this.CreateImage(element.Path);

                if (backgroundImage != null)
                {
                    // A page rendered 1200 px high sets HeightRequest to 600.
                    element.HeightRequest = (backgroundImage.Height / 2);

                    int minLeft = 0;
                    int minTop = 0;

                    // With a canvas 1080 wide and a bitmap 800 wide, minLeft is 140. A bitmap
                    // wider than the canvas is drawn from x = 0 and cut off on the right.
                    if (canvas.Width > backgroundImage.Width)
                    {
                        minLeft = (canvas.Width - backgroundImage.Width) / 2;
                    }

                    // The bitmap is drawn at its natural size with no scaling.
                    canvas.DrawBitmap(backgroundImage, minLeft, minTop, null);
                }
            }
            catch(Exception)
            {
            }

            return drawn;
        }

        public Bitmap CreateImage(string path)
        {
            // The list holds at most one bitmap, because the loop stops after the first page.
            var bitmaps = new List<Bitmap>();

            var pdfFile = new File(path);

            if (pdfFile.Exists())
            {
                // Opened outside the try, so a failure to open propagates to the caller, where
                // DrawChild catches it.
                ParcelFileDescriptor fileDescriptor = ParcelFileDescriptor.Open(pdfFile, ParcelFileMode.ReadOnly);
                PdfRenderer pdfRenderer = null;

                try
                {
                    pdfRenderer = new PdfRenderer(fileDescriptor);

                    int pageCount = pdfRenderer.PageCount;

                    for (int i = 0; i < pageCount; i = i + 1)
                    {
                        var page = pdfRenderer.OpenPage(i);

                        try
                        {
                            // The bitmap takes the page's own size, and PdfRenderer renders only
                            // into ARGB_8888 bitmaps.
                            Bitmap pageBitmap = Bitmap.CreateBitmap(page.Width, page.Height, Bitmap.Config.Argb8888);

                            // A null clip and a null transform render the whole page scaled to
                            // fill the bitmap.
                            page.Render(pageBitmap, null, null, PdfRenderMode.ForDisplay);

                            bitmaps.Add(pageBitmap);
                        }
                        finally
                        {
                            //Close the page
                            page.Close();
                        }

                        // Stops after page 0, so only the first page is ever rendered.
                        break;
                    }
                }
                finally
                {
                    // The renderer is closed before the descriptor it reads from, also when opening
                    // or rendering fails.
                    pdfRenderer?.Close();
                    fileDescriptor.Close();
                }
            }

            // The list is empty when the file is missing or the PDF has zero pages.
            if (bitmaps.Count > 0)
            {
                return bitmaps.First();
            }
            else
            {
                return null;
            }
        }
    }
}
