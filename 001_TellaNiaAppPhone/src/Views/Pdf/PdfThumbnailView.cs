using Xamarin.Forms;

namespace TellaNia.App.Phone.Views.Pdf
{
    /// <summary>
    /// An image that shows the first page of the PDF file at Path, drawn by the platform renderer.
    /// </summary>
    public class PdfThumbnailView : Image
    {
        public static readonly BindableProperty PathProperty = BindableProperty.Create(nameof(Path), typeof(string), typeof(PdfThumbnailView), default(string));

        public string Path
        {
            get => (string)GetValue(PathProperty);
            set => SetValue(PathProperty, value);
        }
    }
}
