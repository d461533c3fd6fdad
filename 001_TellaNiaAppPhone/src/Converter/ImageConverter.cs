/*
 * Turns a bound byte array into an image source; when the value is null it falls back to one of
 * two bundled images chosen by the converter parameter, and converting back is not supported.
 */
using System;
using System.Globalization;
using System.IO;
using Xamarin.Forms;

namespace TellaNia.App.Phone.Converter
{
    class ImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ImageSource source = null;

            if (value != null)
            {
                byte[] imageBuffer = (byte[])value;

                // The factory wraps the same buffer in a new MemoryStream each time the image is
                // loaded, so the source can be read more than once.
                source = ImageSource.FromStream(() => new MemoryStream(imageBuffer));
            }
            else
            {
                // A parameter of "0" picks workflow.png; any other value, for example "1", picks
                // stamp.png.
                if (parameter.ToString().Equals("0"))
                    source = ImageSource.FromFile("workflow.png");
                else
                    source = ImageSource.FromFile("stamp.png");
            }

            return source;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
