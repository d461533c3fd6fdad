using Xamarin.Forms;

namespace TellaNia.App.Phone.Views.Pdf
{
    /// <summary>
    /// A web view that shows the PDF file at Uri; the platform renderer loads it into its viewer.
    /// </summary>
    public class PdfView : WebView
    {
        public static readonly BindableProperty UriProperty = BindableProperty.Create(nameof(Uri), typeof(string), typeof(PdfView), default(string));

        public string Uri
        {
            get => (string)GetValue(UriProperty);
            set => SetValue(UriProperty, value);
        }
    }
}
