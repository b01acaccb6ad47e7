// Stand-in for Xceed.Wpf.Toolkit.ColorPicker: a swatch button that drops down a palette; picking a
// colour sets SelectedColor and raises SelectedColorChanged.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Xceed.Wpf.Toolkit
{
    public class ColorPicker : UserControl
    {
        /// <summary>
        /// A fixed list of 24 colours with no way to change it. Xceed's ColorPicker instead has
        /// settable standard, available and recent colour lists and an advanced mode for any
        /// colour.
        /// </summary>
        private static readonly Color[] Palette =
        {
            Colors.Black, Colors.DimGray, Colors.Gray, Colors.Silver, Colors.White, Colors.Brown,
            Colors.Red, Colors.OrangeRed, Colors.Orange, Colors.Gold, Colors.Yellow, Colors.YellowGreen,
            Colors.Green, Colors.LimeGreen, Colors.Teal, Colors.Cyan, Colors.SteelBlue, Colors.Blue,
            Colors.Navy, Colors.Indigo, Colors.Purple, Colors.Magenta, Colors.DeepPink, Colors.Pink
        };

        private readonly Rectangle _swatch = new Rectangle { Height = 14, Stroke = Brushes.DimGray };

        public static readonly DependencyProperty SelectedColorProperty =
            DependencyProperty.Register("SelectedColor", typeof(Color?), typeof(ColorPicker),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, SelectedColorChangedCallback));

        public static readonly RoutedEvent SelectedColorChangedEvent =
            EventManager.RegisterRoutedEvent("SelectedColorChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<Color?>), typeof(ColorPicker));

        public Color? SelectedColor { get { return (Color?)GetValue(SelectedColorProperty); } set { SetValue(SelectedColorProperty, value); } }

        public event RoutedPropertyChangedEventHandler<Color?> SelectedColorChanged
        {
            add { AddHandler(SelectedColorChangedEvent, value); }
            remove { RemoveHandler(SelectedColorChangedEvent, value); }
        }

        public ColorPicker()
        {
            var drop = new ToggleButton { Content = _swatch, HorizontalContentAlignment = HorizontalAlignment.Stretch, Padding = new Thickness(2) };
            var grid = new UniformGrid { Columns = 6, Margin = new Thickness(2) };
            var popup = new Popup { Child = new Border { Child = grid, Background = SystemColors.WindowBrush, BorderBrush = SystemColors.ActiveBorderBrush, BorderThickness = new Thickness(1) }, PlacementTarget = drop, StaysOpen = false };
            foreach (Color c in Palette)
            {
                var b = new Button { Width = 20, Height = 20, Margin = new Thickness(1), Background = new SolidColorBrush(c), ToolTip = c.ToString() };
                b.Click += (s, e) => { SelectedColor = c; popup.IsOpen = false; };
                grid.Children.Add(b);
            }
            drop.Checked += (s, e) => popup.IsOpen = true;
            popup.Closed += (s, e) => drop.IsChecked = false;
            var host = new Grid();
            host.Children.Add(drop);
            host.Children.Add(popup);
            Content = host;
        }

        private static void SelectedColorChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var picker = (ColorPicker)d;
            picker._swatch.Fill = e.NewValue == null ? null : new SolidColorBrush((Color)e.NewValue);
            picker.RaiseEvent(new RoutedPropertyChangedEventArgs<Color?>((Color?)e.OldValue, (Color?)e.NewValue, SelectedColorChangedEvent));
        }
    }
}
