/*
 * WPF value converter that inverts a boolean in both directions; a value that is not a bool makes
 * the cast throw.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace GartaLia.Utils
{
    public class NegateBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }
    }
}
