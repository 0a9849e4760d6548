using Sector.Core;

namespace BrokerDataClasses.DTS
{
    /// <summary>
    /// Сведения о пересчёте валюты ДТС-1: сумма позиции товара в иностранной валюте и курс, по
    /// которому она пересчитана в национальную.
    /// </summary>
    public class RecalcInfoItem : SaveObject
    {
        public int GoodyNum { get; set; }

        /// <summary>Графа ДТС-1, сумма которой пересчитана (например «11а»).</summary>
        public string Position { get; set; }

        public string CurrencyCode { get; set; }

        public decimal Summa { get; set; }

        public decimal Kurs { get; set; }
    }
}
