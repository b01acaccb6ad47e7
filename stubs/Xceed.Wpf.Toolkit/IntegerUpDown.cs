// Stand-in for Xceed.Wpf.Toolkit.IntegerUpDown: an int? up-down box stepping by Increment (1 if unset).
using System.Globalization;
using Xceed.Wpf.Toolkit.Primitives;

namespace Xceed.Wpf.Toolkit
{
    public class IntegerUpDown : UpDownBase<int>
    {
        protected override bool TryParse(string text, out int value)
        {
            bool ok = decimal.TryParse(text, NumberStyles.Number, CultureInfo.CurrentCulture, out decimal d)
                      && d >= int.MinValue && d <= int.MaxValue;
            value = ok ? (int)decimal.Round(d) : 0;
            return ok;
        }

        protected override string Format(int value, string format)
        {
            return value.ToString(format, CultureInfo.CurrentCulture);
        }

        protected override int Add(int value, int? increment, int direction)
        {
            long next = (long)value + direction * (long)(increment ?? 1);
            return (int)System.Math.Clamp(next, int.MinValue, int.MaxValue);
        }
    }
}
