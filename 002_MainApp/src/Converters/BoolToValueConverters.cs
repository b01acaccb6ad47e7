/*
 * Declares three empty converter types that take all behaviour from BoolToValueConverter, two
 * producing strings and one Visibility.
 */
using System;
using System.Windows;

namespace MainApp.Converters
{
    public class InverseBooleanToVisibilityConverter : BoolToValueConverter<Visibility>
    {
    }

    public class BoolToIconLockConverter : BoolToValueConverter<String>
    {
    }

    public class BoolToStringConverter : BoolToValueConverter<String>
    {
    }
}
