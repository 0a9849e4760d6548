using System.Globalization;

namespace Core
{
    /// <summary>
    /// Reads numbers typed or pasted by users whatever the machine's culture: "12,5" and "12.5"
    /// are both 12.5; spaces (also non-breaking) between digit groups are ignored; when both "."
    /// and "," occur, the last one is the decimal separator ("1.234,5" and "1,234.5").
    /// </summary>
    public static class NumberParser
    {
        public static bool TryParseDouble(string text, out double value)
        {
            return double.TryParse(Normalize(text), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }

        public static bool TryParseDecimal(string text, out decimal value)
        {
            return decimal.TryParse(Normalize(text), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }

        private static string Normalize(string text)
        {
            if (text == null)
            {
                return null;
            }

            string s = text.Replace(" ", "").Replace("\u00A0", "").Replace("\u202F", "");
            int sep = System.Math.Max(s.LastIndexOf('.'), s.LastIndexOf(','));
            if (sep < 0)
            {
                return s;
            }

            return s.Substring(0, sep).Replace(".", "").Replace(",", "") + "." + s.Substring(sep + 1);
        }
    }
}
