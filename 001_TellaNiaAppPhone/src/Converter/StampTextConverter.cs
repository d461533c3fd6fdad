using System;
using System.Collections.Generic;
using System.Globalization;
using TellaNia.App.Phone.Models;
using Xamarin.Forms;

namespace TellaNia.App.Phone.Converter
{
    /// <summary>
    /// Gives the text of the stamp placed at the position named by the parameter, or "".
    /// </summary>
    class StampTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Dictionary<string, Stempel> stamps && parameter != null && stamps.TryGetValue(parameter.ToString(), out Stempel stamp))
                return stamp.Text;
            return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
