using System;
using System.Globalization;

namespace CommonControl
{
    /// <summary>
    /// Text rules of the editors that need no WPF: how a typed date is read and which .NET format
    /// an editor's mask stands for.
    /// </summary>
    public static class Utils
    {
        private static readonly CultureInfo Ru = CultureInfo.GetCultureInfo("ru-RU");

        private static readonly string[] DateFormats = { "dd.MM.yyyy", "d.M.yyyy", "dd.MM.yy", "d.M.yy", "ddMMyyyy", "ddMMyy", "dd/MM/yyyy", "yyyy-MM-dd" };

        private static readonly string[] TimeFormats = { "HH:mm", "H:mm", "HHmm", "HH.mm", "%H" };

        /// <summary>
        /// The .NET format for an editor's mask: a time mask ("00:00", "HH:mm") gives "HH:mm",
        /// any other (or none) the day.month.year form.
        /// </summary>
        public static string DateFormatOf(string mask)
        {
            if (!string.IsNullOrEmpty(mask) && (mask == "00:00" || mask.IndexOf('H') >= 0 || mask.IndexOf("mm", StringComparison.Ordinal) >= 0 && mask.IndexOf('y') < 0))
            {
                return "HH:mm";
            }
            return "dd.MM.yyyy";
        }

        /// <summary>
        /// Reads a typed date (or a time, when the format is a time format); null when the text is
        /// empty or no date.
        /// </summary>
        public static DateTime? ParseDate(string text, string format)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return null;
            }
            text = text.Trim();
            DateTime d;
            if (format == "HH:mm")
            {
                if (DateTime.TryParseExact(text, TimeFormats, Ru, DateTimeStyles.None, out d))
                {
                    return d;
                }
                return null;
            }
            if (DateTime.TryParseExact(text, DateFormats, Ru, DateTimeStyles.None, out d)
                || DateTime.TryParse(text, Ru, DateTimeStyles.None, out d))
            {
                return d;
            }
            return null;
        }
    }
}
