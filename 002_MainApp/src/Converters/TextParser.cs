/*
 * Parses numbers that use either a comma or a dot as the decimal separator.
 */
using System;
using System.Globalization;

namespace MainApp.Converters
{
    internal static class TextParser
    {
        public static float GetFloat(string text)
        {
            // Commas become dots and InvariantCulture is used, so "2,5" and "2.5" both give 2.5
            // under any system culture.
            return Single.Parse(text.Replace(',', '.'), CultureInfo.InvariantCulture);
        }
        public static double GetDouble(string text)
        {
            return Double.Parse(text.Replace(',', '.'), CultureInfo.InvariantCulture);
        }
    }

}
