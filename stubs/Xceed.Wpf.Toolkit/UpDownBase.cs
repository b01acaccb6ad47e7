// Stand-in for Xceed.Wpf.Toolkit.Primitives.UpDownBase: a text box with up and down buttons that
// holds a nullable value kept between Minimum and Maximum; the buttons and the arrow keys step it.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Xceed.Wpf.Toolkit.Primitives
{
    public abstract class UpDownBase<T> : UserControl where T : struct, IComparable<T>
    {
        private readonly TextBox _text = new TextBox { VerticalContentAlignment = VerticalAlignment.Center };

        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(T?), typeof(UpDownBase<T>),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    (d, e) => ((UpDownBase<T>)d).ShowValue(), (d, v) => ((UpDownBase<T>)d).Clamp((T?)v)));

        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register("Minimum", typeof(T?), typeof(UpDownBase<T>), new PropertyMetadata(null, BoundChanged));

        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register("Maximum", typeof(T?), typeof(UpDownBase<T>), new PropertyMetadata(null, BoundChanged));

        public static readonly DependencyProperty IncrementProperty =
            DependencyProperty.Register("Increment", typeof(T?), typeof(UpDownBase<T>));

        public static readonly DependencyProperty FormatStringProperty =
            DependencyProperty.Register("FormatString", typeof(string), typeof(UpDownBase<T>), new PropertyMetadata(null, (d, e) => ((UpDownBase<T>)d).ShowValue()));

        public T? Value { get { return (T?)GetValue(ValueProperty); } set { SetValue(ValueProperty, value); } }
        public T? Minimum { get { return (T?)GetValue(MinimumProperty); } set { SetValue(MinimumProperty, value); } }
        public T? Maximum { get { return (T?)GetValue(MaximumProperty); } set { SetValue(MaximumProperty, value); } }
        public T? Increment { get { return (T?)GetValue(IncrementProperty); } set { SetValue(IncrementProperty, value); } }
        public string FormatString { get { return (string)GetValue(FormatStringProperty); } set { SetValue(FormatStringProperty, value); } }

        protected UpDownBase()
        {
            var up = new RepeatButton { Content = "▲", FontSize = 7, Padding = new Thickness(2, 0, 2, 0) };
            var down = new RepeatButton { Content = "▼", FontSize = 7, Padding = new Thickness(2, 0, 2, 0) };
            up.Click += (s, e) => Step(1);
            down.Click += (s, e) => Step(-1);
            var buttons = new UniformGrid { Rows = 2, Columns = 1 };
            buttons.Children.Add(up);
            buttons.Children.Add(down);
            var grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            Grid.SetColumn(buttons, 1);
            grid.Children.Add(_text);
            grid.Children.Add(buttons);
            Content = grid;

            _text.LostFocus += (s, e) => Commit();
            _text.PreviewKeyDown += (s, e) =>
            {
                if (e.Key == Key.Enter) Commit();
                else if (e.Key == Key.Up) { Step(1); e.Handled = true; }
                else if (e.Key == Key.Down) { Step(-1); e.Handled = true; }
            };
        }

        protected abstract bool TryParse(string text, out T value);
        protected abstract string Format(T value, string format);
        protected abstract T Add(T value, T? increment, int direction);

        private static void BoundChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.CoerceValue(ValueProperty);
        }

        private object Clamp(T? value)
        {
            if (value == null) return null;
            T v = value.Value;
            if (Minimum != null && v.CompareTo(Minimum.Value) < 0) v = Minimum.Value;
            if (Maximum != null && v.CompareTo(Maximum.Value) > 0) v = Maximum.Value;
            return v;
        }

        private void Step(int direction)
        {
            if (!IsEnabled) return;
            Commit();
            T start = Value ?? Minimum ?? default(T);
            SetCurrentValue(ValueProperty, Value == null ? start : Add(start, Increment, direction));
        }

        private void Commit()
        {
            if (string.IsNullOrWhiteSpace(_text.Text)) SetCurrentValue(ValueProperty, null);
            else if (TryParse(_text.Text.Trim(), out T v)) SetCurrentValue(ValueProperty, v);
            ShowValue();
        }

        private void ShowValue()
        {
            _text.Text = Value == null ? "" : Format(Value.Value, FormatString);
        }
    }
}
