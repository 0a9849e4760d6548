using System.Globalization;

namespace Core
{
    /// <summary>
    /// Fixed number and date formats for values written to files and read back, so that they do
    /// not depend on the culture of the machine: "." separates decimals, no group separator, dates
    /// as dd.MM.yyyy.
    /// </summary>
    public static class FormatInfo
    {
        public static readonly NumberFormatInfo NumberFormat = CreateNumberFormat();

        public static readonly DateTimeFormatInfo DateTimeFormat = CreateDateTimeFormat();

        private static NumberFormatInfo CreateNumberFormat()
        {
            NumberFormatInfo nfi = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();
            nfi.NumberGroupSeparator = "";
            return NumberFormatInfo.ReadOnly(nfi);
        }

        private static DateTimeFormatInfo CreateDateTimeFormat()
        {
            DateTimeFormatInfo dfi = (DateTimeFormatInfo)CultureInfo.InvariantCulture.DateTimeFormat.Clone();
            dfi.DateSeparator = ".";
            dfi.ShortDatePattern = "dd.MM.yyyy";
            dfi.LongTimePattern = "HH:mm:ss";
            dfi.ShortTimePattern = "HH:mm";
            return DateTimeFormatInfo.ReadOnly(dfi);
        }
    }
}
