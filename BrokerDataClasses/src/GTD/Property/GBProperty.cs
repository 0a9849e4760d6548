using System.Globalization;

namespace BrokerDataClasses.Property
{
    /// <summary>
    /// Настройки графы B (подробности подсчёта).
    /// </summary>
    public class GBProperty
    {
        /// <summary>
        /// Графа, из которой берётся плательщик: "2", "8", "9"; иначе - графа 14.
        /// </summary>
        public string GB_BinFromGrafa { get; set; }

        /// <summary>
        /// Суммы показываются с разделителем разрядов.
        /// </summary>
        public bool GB_razdelitel { get; set; }

        /// <summary>
        /// Код валюты для показа в графе; правила замены кода в репозитории нет, код показывается как есть.
        /// </summary>
        public string DisplayCurrencyCode(string code)
        {
            return code;
        }

        /// <summary>
        /// Сумма с пробелом между разрядами (1 234 567,89).
        /// </summary>
        public static string FormatGroupedAmount(decimal value)
        {
            NumberFormatInfo format = (NumberFormatInfo)CultureInfo.CurrentCulture.NumberFormat.Clone();
            format.NumberGroupSeparator = " ";
            return value.ToString("#,0.############################", format);
        }
    }
}
