/*
 * One-way WPF converter that turns a bound Color into a radial brush: a fixed gray at the center
 * blends outward into that color, which is reached near the rim.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace MainApp.CircularGaugeControl
{
    public class BackgroundColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Throws if the bound value is null or not a Color.
            var startColor = (Color) value;
            var radialGradientBrush = new RadialGradientBrush();

            var gsStart = new GradientStop { Offset = 0.982, Color = startColor};
            // No offset is set, so this stop sits at 0, the center.
            var gsEnd = new GradientStop { Color = Color.FromArgb(255, 175, 178, 176) };
            
            radialGradientBrush.GradientStops.Add(gsStart);
            radialGradientBrush.GradientStops.Add(gsEnd);

            return radialGradientBrush;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
