/*
 * Maps a bool binding to the TrueValue or FalseValue set in XAML, and maps a value back to true
 * only when it equals TrueValue.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace MainApp.Converters
{
    /// <summary>
    /// bool -> TrueValue / FalseValue, заданные в XAML.
    /// </summary>
    public class BoolToValueConverter<T> : IValueConverter
    {
        public T TrueValue { get; set; }
        public T FalseValue { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null and any non-bool value give FalseValue as well as false.
            return (value is bool b && b) ? TrueValue : FalseValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null, FalseValue and anything else that does not equal TrueValue come back as false.
            return value != null && value.Equals(TrueValue);
        }
    }
}
