using System.Linq;

namespace BrokerDataClasses
{
    public partial class CurrencyList
    {
        /// <summary>
        /// Сумма amount в валюте fromCode, пересчитанная в валюту toCode по курсам списка (курс за единицу);
        /// национальная валюта (KZT), которой нет в списке, имеет курс 1. 0, если курса одной из валют нет.
        /// </summary>
        public decimal Convert(string fromCode, string toCode, decimal amount)
        {
            if (fromCode == toCode)
            {
                return amount;
            }
            decimal fromRate = RateForEd(fromCode);
            decimal toRate = RateForEd(toCode);
            return fromRate == 0M || toRate == 0M ? 0M : amount * fromRate / toRate;
        }

        private decimal RateForEd(string code)
        {
            CurrencyInfo item = List.FirstOrDefault(i => i.Code == code);
            if (item != null)
            {
                return item.RateForEd;
            }
            return code == NationalCurrency ? 1M : 0M;
        }
    }
}
