// Stand-in for Xceed.Wpf.Toolkit.DateTimePicker: a text box holding a DateTime? shown in Format /
// FormatString and kept between Minimum and Maximum, with a drop-down calendar to pick the day
// (the time of day is kept). Raises ValueChanged.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// Only three members here. Xceed's DateTimeFormat also has LongDate, ShortDate, ShortTime,
    /// MonthDay, YearMonth, the sortable forms and RFC1123, so XAML naming any of those fails to
    /// load against this stub.
    /// </summary>
    public enum DateTimeFormat
    {
        FullDateTime,
        LongTime,
        Custom
    }

    public class DateTimePicker : UserControl
    {
        private readonly TextBox _text = new TextBox { VerticalContentAlignment = VerticalAlignment.Center };
        private readonly System.Windows.Controls.Calendar _calendar = new System.Windows.Controls.Calendar();

        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(DateTime?), typeof(DateTimePicker),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, ValueChangedCallback, (d, v) => ((DateTimePicker)d).Clamp((DateTime?)v)));

        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register("Minimum", typeof(DateTime?), typeof(DateTimePicker), new PropertyMetadata(null, (d, e) => d.CoerceValue(ValueProperty)));

        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register("Maximum", typeof(DateTime?), typeof(DateTimePicker), new PropertyMetadata(null, (d, e) => d.CoerceValue(ValueProperty)));

        public static readonly DependencyProperty FormatProperty =
            DependencyProperty.Register("Format", typeof(DateTimeFormat), typeof(DateTimePicker), new PropertyMetadata(DateTimeFormat.FullDateTime, (d, e) => ((DateTimePicker)d).ShowValue()));

        /// <summary>
        /// Stored but never read in this stub. In Xceed's picker it sets the format of the time
        /// picker in the drop-down, which is absent here; the calendar keeps the old time of day
        /// instead.
        /// </summary>
        public static readonly DependencyProperty TimeFormatProperty =
            DependencyProperty.Register("TimeFormat", typeof(DateTimeFormat), typeof(DateTimePicker), new PropertyMetadata(DateTimeFormat.LongTime));

        public static readonly DependencyProperty FormatStringProperty =
            DependencyProperty.Register("FormatString", typeof(string), typeof(DateTimePicker), new PropertyMetadata(null, (d, e) => ((DateTimePicker)d).ShowValue()));

        public static readonly RoutedEvent ValueChangedEvent =
            EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<object>), typeof(DateTimePicker));

        public DateTime? Value { get { return (DateTime?)GetValue(ValueProperty); } set { SetValue(ValueProperty, value); } }
        public DateTime? Minimum { get { return (DateTime?)GetValue(MinimumProperty); } set { SetValue(MinimumProperty, value); } }
        public DateTime? Maximum { get { return (DateTime?)GetValue(MaximumProperty); } set { SetValue(MaximumProperty, value); } }
        public DateTimeFormat Format { get { return (DateTimeFormat)GetValue(FormatProperty); } set { SetValue(FormatProperty, value); } }
        public DateTimeFormat TimeFormat { get { return (DateTimeFormat)GetValue(TimeFormatProperty); } set { SetValue(TimeFormatProperty, value); } }
        public string FormatString { get { return (string)GetValue(FormatStringProperty); } set { SetValue(FormatStringProperty, value); } }

        public event RoutedPropertyChangedEventHandler<object> ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        /// <summary>
        /// No spinner buttons are built, so the arrow keys and the mouse wheel do not step the date
        /// or time as they do in Xceed's DateTimePicker.
        /// </summary>
        public DateTimePicker()
        {
            var drop = new ToggleButton { Content = "▼", FontSize = 8, Padding = new Thickness(3, 0, 3, 0) };
            var popup = new Popup { Child = _calendar, PlacementTarget = drop, StaysOpen = false };
            drop.Checked += (s, e) =>
            {
                _calendar.DisplayDateStart = Minimum?.Date;
                _calendar.DisplayDateEnd = Maximum?.Date;
                _calendar.SelectedDate = Value?.Date;
                _calendar.DisplayDate = (Value ?? DateTime.Now).Date;
                popup.IsOpen = true;
            };
            popup.Closed += (s, e) => drop.IsChecked = false;
            _calendar.SelectedDatesChanged += (s, e) =>
            {
                if (!popup.IsOpen || _calendar.SelectedDate == null) return;
                SetCurrentValue(ValueProperty, _calendar.SelectedDate.Value.Date + (Value?.TimeOfDay ?? TimeSpan.Zero));
                popup.IsOpen = false;
            };
            var grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            Grid.SetColumn(drop, 1);
            grid.Children.Add(_text);
            grid.Children.Add(drop);
            grid.Children.Add(popup);
            Content = grid;

            _text.LostFocus += (s, e) => Commit();
            _text.KeyDown += (s, e) => { if (e.Key == Key.Enter) Commit(); };
        }

        private string Pattern
        {
            get
            {
                switch (Format)
                {
                    case DateTimeFormat.Custom: return FormatString;
                    case DateTimeFormat.LongTime: return "T";
                    default: return "F";
                }
            }
        }

        private object Clamp(DateTime? value)
        {
            if (value == null) return null;
            DateTime v = value.Value;
            if (Minimum != null && v < Minimum.Value) v = Minimum.Value;
            if (Maximum != null && v > Maximum.Value) v = Maximum.Value;
            return v;
        }

        private static void ValueChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var picker = (DateTimePicker)d;
            picker.ShowValue();
            picker.RaiseEvent(new RoutedPropertyChangedEventArgs<object>(e.OldValue, e.NewValue, ValueChangedEvent));
        }

        private void Commit()
        {
            string text = _text.Text.Trim();
            if (text == "") SetCurrentValue(ValueProperty, null);
            else if (DateTime.TryParseExact(text, Pattern, CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime v) ||
                     DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.None, out v))
                SetCurrentValue(ValueProperty, v);
            ShowValue();
        }

        private void ShowValue()
        {
            _text.Text = Value == null ? "" : Value.Value.ToString(Pattern, CultureInfo.CurrentCulture);
        }
    }
}
