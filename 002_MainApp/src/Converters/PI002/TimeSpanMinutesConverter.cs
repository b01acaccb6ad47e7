using System;
using System.Globalization;
using System.Windows.Data;

namespace MainApp.Converters.PI002
{
    /// <summary>
    /// Converter between integer in minutes and Timespan.
    /// </summary>
    [ValueConversion(typeof(TimeSpan), typeof(string))]
    public class TimeSpanMinutesConverter : IValueConverter
    {
        #region Implementation of IValueConverter

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The bound value must be a boxed int of minutes, so 90 gives 01:30:00.
            return new TimeSpan(0, (int) value, 0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // This returns an int and drops fractions, so 1:30:30 gives 90.
            return (int) ((TimeSpan) value).TotalMinutes;
        }

        #endregion
    }
}
