/*
 * Maps an enum value to a boolean by comparing it with the binding parameter, and maps a true
 * boolean back to that parameter.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace GartaLia.Converters
{
    public class EnumToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object param, CultureInfo culture)
        {
            return value?.Equals(param);
        }

        public object ConvertBack(object value, Type targetType, object param, CultureInfo culture)
        {
            // A false value returns Binding.DoNothing, which leaves the source property unchanged;
            // only true writes the parameter back.
            return ((bool)value) == false ? Binding.DoNothing : param;
        }
    }
}
