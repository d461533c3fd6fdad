/*
 * WebView renderer for PdfView that shows a PDF in the bundled pdf.js viewer loaded from the app's
 * assets. The element's Uri is passed to the viewer as its file query parameter. File access from
 * file URLs is turned on so the viewer can read local files, while universal access stays off.
 */
using Android.Content;
using TellaNia.App.Phone.Droid;
using TellaNia.App.Phone.Views.Pdf;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(PdfView), typeof(PdfViewRenderer))]
namespace TellaNia.App.Phone.Droid
{
    public class PdfViewRenderer : WebViewRenderer
    {
        public PdfViewRenderer(Android.Content.Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            base.OnElementChanged(e);

            // Settings and the URL are applied only when a new element attaches, not on detach.
            if (e.NewElement != null)
            {
                var element = Element as PdfView;
                Control.Settings.AllowFileAccess = true;
                Control.Settings.AllowFileAccessFromFileURLs = true;
                Control.Settings.AllowUniversalAccessFromFileURLs = false;


                // Escaping keeps the whole path as one query value: "/data/a b.pdf" becomes
                // "%2Fdata%2Fa%20b.pdf".
                string file = System.Uri.EscapeDataString(String.Format("{0}", element.Uri));
                Control.LoadUrl(String.Format("file:///android_asset/pdfjs/web/viewer.html?file={0}", file));
            }
        }
    }
}
