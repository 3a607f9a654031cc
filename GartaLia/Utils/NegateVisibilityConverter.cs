/*
 * WPF converter mapping true to Collapsed and false to Visible; converting back ignores the input
 * and always yields false.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace GartaLia.Utils
{ 
    public class NegateVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (bool)value ? Visibility.Collapsed : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return false;
        }
    }
}
