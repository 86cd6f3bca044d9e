/*
 * Negates a bool for one-way bindings whose target type is bool, and throws
 * InvalidOperationException for any other target type.
 */
using System.Windows.Data;

namespace TalleVio
{
    public sealed class BooleanInvertedConverter : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (targetType != typeof(bool))
                throw new System.InvalidOperationException("The target must be a boolean");

            // The value must be a boxed bool; null or any other type throws InvalidCastException.
            return !(bool)value;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
    }
}
