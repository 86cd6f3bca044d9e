/*
 * Maps true to Visible and anything else, including null or non-bool values, to Collapsed.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace TalleVio
{
    public sealed class BooleanToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool && ((bool)value) ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Converting back gives true only for Visible; Hidden and Collapsed both become false.
            return value is Visibility && (Visibility)value == Visibility.Visible;
        }
    }
}
