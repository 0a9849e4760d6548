using System.Linq;

namespace BrokerDataClasses
{
    public partial class CurrencyList
    {
        /// <summary>
        /// Меняет курс валюты с кодом code в списке (валюты нет в списке - ничего не меняет).
        /// </summary>
        public void SetRate(string code, decimal rate)
        {
            var item = List.FirstOrDefault(i => i.Code == code);
            if (item != null)
            {
                item.Rate = rate;
            }
        }
    }
}
