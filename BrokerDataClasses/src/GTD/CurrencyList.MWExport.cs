using System.Linq;

namespace BrokerDataClasses
{
    public partial class CurrencyList
    {
        /// <summary>
        /// Курс евро для расчёта сборов.
        /// </summary>
        public decimal EuroSbor { get; set; }

        /// <summary>
        /// Курс валюты с кодом code из списка; 0, если её нет в списке.
        /// </summary>
        public decimal GetRate(string code)
        {
            var item = List.FirstOrDefault(i => i.Code == code);
            return item == null ? 0 : item.Rate;
        }

        /// <summary>
        /// Копирует курсы из source.
        /// </summary>
        public void Assign(CurrencyList source)
        {
            EuroSborStatus = source.EuroSborStatus;
            EuroSbor = source.EuroSbor;
            List = new System.ComponentModel.BindingList<CurrencyInfo>(source.List.Select(i => new CurrencyInfo { Code = i.Code, NameCurrency = i.NameCurrency, Date = i.Date, Rate = i.Rate, Quantity = i.Quantity, Status = i.Status }).ToList());
        }
    }
}
