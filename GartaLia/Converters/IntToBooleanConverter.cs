using System;
using System.Globalization;
using System.Windows.Data;

namespace GartaLia.Converters
{
    /// <summary>
    /// Switch kept as an integer (0 off, 1 on), such as the turbo setting
    /// </summary>
    public class IntToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object param, CultureInfo culture)
        {
            // Any nonzero value is on. A value that is not a boxed int makes the cast throw.
            return 0 != (int)value;
        }

        public object ConvertBack(object value, Type targetType, object param, CultureInfo culture)
        {
            // Null or false becomes 0.
            return true == (bool?)value ? 1 : 0;
        }
    }
}
