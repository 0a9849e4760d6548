using System.Linq;

namespace BrokerDataClasses
{
    public partial class CurrencyList
    {
        /// <summary>
        /// Валюта таможенного сбора (латинский код).
        /// </summary>
        public string SborCurCode { get; set; }

        public bool CurrencyExists(string code)
        {
            return List.Any(i => i.Code == code);
        }

        /// <summary>
        /// Курс валюты документа (с его датой); null, если валюты в списке нет.
        /// </summary>
        public CurrencyInfo GetCurrencyInfo(string code)
        {
            CurrencyInfo item = List.FirstOrDefault(i => i.Code == code);
            if (item == null)
            {
                return null;
            }
            return new CurrencyInfo { Code = item.Code, NameCurrency = item.NameCurrency ?? item.Code, Date = item.Date, Rate = item.Rate, Quantity = item.Quantity, Status = item.Status };
        }
    }
}
