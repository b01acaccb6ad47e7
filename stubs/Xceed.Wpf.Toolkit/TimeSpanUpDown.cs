// Stand-in for Xceed.Wpf.Toolkit.TimeSpanUpDown: a TimeSpan? up-down box ("d.hh:mm:ss") stepping by
// Increment (one minute if unset).
using System;
using System.Globalization;
using Xceed.Wpf.Toolkit.Primitives;

namespace Xceed.Wpf.Toolkit
{
    public class TimeSpanUpDown : UpDownBase<TimeSpan>
    {
        protected override bool TryParse(string text, out TimeSpan value)
        {
            return TimeSpan.TryParse(text, CultureInfo.InvariantCulture, out value);
        }

        protected override string Format(TimeSpan value, string format)
        {
            return value.ToString(string.IsNullOrEmpty(format) ? "c" : format, CultureInfo.InvariantCulture);
        }

        protected override TimeSpan Add(TimeSpan value, TimeSpan? increment, int direction)
        {
            return value + TimeSpan.FromTicks(direction * (increment ?? TimeSpan.FromMinutes(1)).Ticks);
        }
    }
}
