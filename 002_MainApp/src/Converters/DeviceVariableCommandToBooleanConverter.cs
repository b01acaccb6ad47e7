/*
 * Converts a DeviceVariableCommand to a bool for WPF bindings, giving true only for
 * SetPrimaryVariableUpperRangeToCurrentPvLoopOutputValue.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Hart.UniversalCommands.Enums;

namespace MainApp.Converters
{
    [ValueConversion(typeof(DeviceVariableCommand), typeof(bool))]
    internal class DeviceVariableCommandToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // This is an unboxing cast, so a null value or a value of another type throws instead
            // of giving false.
            var v = (DeviceVariableCommand) value;
            return v == DeviceVariableCommand.SetPrimaryVariableUpperRangeToCurrentPvLoopOutputValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (DeviceVariableCommand) value;
        }
    }
}
