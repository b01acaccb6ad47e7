/*
 * Empty string converters in the PI002 namespace that take all behaviour from
 * BoolToValueConverter.
 */
using System;
using System.Windows;

namespace MainApp.Converters.PI002
{
    public class BoolToIconLockConverter : BoolToValueConverter<String>
    {
    }

    public class BoolToStringConverter : BoolToValueConverter<String>
    {
    }
}
