// Plain stand-in of the absent customs-payment engine: its bulk rate loader from the rates catalogue; here each key is asked of AppData.RatesService.
using System.Collections.Generic;
using System.ComponentModel;

namespace BrokerDataClasses.Service.G47Recalc
{
    /// <summary>
    /// Сбор ставок по ключам для нового механизма пересчёта гр.47.
    /// </summary>
    public class CatRatesLoader
    {
        /// <summary>
        /// Ставки по каждому ключу (ключи без ставок - с пустым списком).
        /// </summary>
        public IReadOnlyDictionary<RateKey, BindingList<RateInfo>> Load(IEnumerable<RateKey> keys)
        {
            Dictionary<RateKey, BindingList<RateInfo>> result = new Dictionary<RateKey, BindingList<RateInfo>>();
            foreach (RateKey key in keys)
            {
                if (!result.ContainsKey(key))
                    result[key] = AppData.RatesService.GetRates(key.RateType, key.Tnved, key.Date, key.CountryId, key.IsExport, string.Empty) ?? new BindingList<RateInfo>();
            }
            return result;
        }
    }
}
