// Stand-in for Xceed.Wpf.Toolkit.Primitives.ValueRangeTextBox: a text box whose Value is its text
// converted to ValueDataType, or null while the text is empty, not of that type or outside
// MinValue..MaxValue (then the box shows a red border).
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Xceed.Wpf.Toolkit.Primitives
{
    public class ValueRangeTextBox : TextBox
    {
        private bool _fromText;
        private Brush _normalBorder;

        public static readonly DependencyProperty ValueDataTypeProperty =
            DependencyProperty.Register("ValueDataType", typeof(Type), typeof(ValueRangeTextBox), new PropertyMetadata(null, (d, e) => ((ValueRangeTextBox)d).ReadText()));

        public static readonly DependencyProperty MinValueProperty =
            DependencyProperty.Register("MinValue", typeof(object), typeof(ValueRangeTextBox), new PropertyMetadata(null, (d, e) => ((ValueRangeTextBox)d).ReadText()));

        public static readonly DependencyProperty MaxValueProperty =
            DependencyProperty.Register("MaxValue", typeof(object), typeof(ValueRangeTextBox), new PropertyMetadata(null, (d, e) => ((ValueRangeTextBox)d).ReadText()));

        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(object), typeof(ValueRangeTextBox),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((ValueRangeTextBox)d).ShowValue()));

        public Type ValueDataType { get { return (Type)GetValue(ValueDataTypeProperty); } set { SetValue(ValueDataTypeProperty, value); } }
        public object MinValue { get { return GetValue(MinValueProperty); } set { SetValue(MinValueProperty, value); } }
        public object MaxValue { get { return GetValue(MaxValueProperty); } set { SetValue(MaxValueProperty, value); } }
        public object Value { get { return GetValue(ValueProperty); } set { SetValue(ValueProperty, value); } }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            ReadText();
        }

        private object ToDataType(object v)
        {
            if (v == null || ValueDataType == null) return v;
            if (ValueDataType.IsInstanceOfType(v)) return v;
            if (v is string s) s = s.Trim();
            return Convert.ChangeType(v, ValueDataType, CultureInfo.CurrentCulture);
        }

        private void ReadText()
        {
            object v = null;
            bool ok = true;
            if (!string.IsNullOrWhiteSpace(Text))
            {
                try
                {
                    v = ToDataType(Text.Trim());
                    if ((MinValue != null && ((IComparable)v).CompareTo(ToDataType(MinValue)) < 0) ||
                        (MaxValue != null && ((IComparable)v).CompareTo(ToDataType(MaxValue)) > 0))
                    {
                        v = null;
                        ok = false;
                    }
                }
                catch (Exception ex) when (ex is FormatException || ex is OverflowException || ex is InvalidCastException)
                {
                    v = null;
                    ok = false;
                }
            }
            if (_normalBorder == null) _normalBorder = BorderBrush;
            BorderBrush = ok ? _normalBorder : Brushes.Red;
            _fromText = true;
            SetCurrentValue(ValueProperty, v);
            _fromText = false;
        }

        private void ShowValue()
        {
            if (_fromText) return;
            Text = Value == null ? "" : Convert.ToString(Value, CultureInfo.CurrentCulture);
        }
    }
}
