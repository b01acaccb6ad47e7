using System;
using System.Globalization;
using System.Windows.Data;

namespace MainApp.Converters
{
    /// <summary>
    /// Int register value to the enum member that a ComboBoxItem holds as Tag, and back. The
    /// parameter is any member of the enum, which names the type.
    /// </summary>
    public class EnumToIntConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Enum.ToObject(parameter.GetType(), value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value == null) ? Binding.DoNothing : System.Convert.ToInt32(value);
        }
    }
}
