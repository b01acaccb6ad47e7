using System;
using System.Globalization;
using System.Windows.Data;
using Hart.UniversalCommands;

namespace MainApp.Converters
{
    /// <summary>
    /// Enum value of the device -> its Description, the text the option lists of the device
    /// classes hold, so a combo shows the value a read has set.
    /// </summary>
    [ValueConversion(typeof(Enum), typeof(string))]
    public class EnumDescriptionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value as Enum)?.GetDescription();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
