using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BrokerDataClasses
{
    public partial class CurrencyList
    {
        /// <summary>Национальная валюта (тенге): курсы берутся в ней, своего курса у неё нет.</summary>
        public const string NationalCurrency = "KZT";

        /// <summary>Цифровой код национальной валюты в каталоге курсов.</summary>
        private const string NationalCurrencyCode = "398";

        /// <summary>
        /// Перечитывает курсы валют codes (буквенные коды) в тенге на дату date из каталога курсов;
        /// валюта без курса в список не входит.
        /// </summary>
        public void Reload(IEnumerable<string> codes, DateTime date)
        {
            Fill(LoadRates(codes, date));
        }

        /// <summary>Как Reload, но каталог курсов читается в фоне; список меняется в вызывающем потоке.</summary>
        public async Task ReloadAsync(IEnumerable<string> codes, DateTime date)
        {
            List<string> list = codes.ToList();
            Fill(await Task.Run(() => LoadRates(list, date)));
        }

        private void Fill(List<CurrencyInfo> items)
        {
            List.Clear();
            foreach (CurrencyInfo item in items)
                List.Add(item);
        }

        private static List<CurrencyInfo> LoadRates(IEnumerable<string> codes, DateTime date)
        {
            List<CurrencyInfo> items = new List<CurrencyInfo>();
            foreach (string code in codes.Where(c => !string.IsNullOrWhiteSpace(c) && c != NationalCurrency).Distinct())
            {
                CurrencyInfo info = CurrencyRate.GetCurrencyRate(NationalCurrencyCode, code, date);
                if (info != null)
                {
                    info.Code = code;
                    info.NameCurrency = code;
                    info.Status = CurrencyInfo.RateType.MAIN;
                    items.Add(info);
                }
            }
            return items;
        }
    }
}
