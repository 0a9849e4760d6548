using System.Collections.Generic;
using System.Linq;
using BrokerDataClasses.Spr;
using Cat.Desktop.SDK.Dtos;

namespace BrokerDataClasses
{
    /// <summary>
    /// Ставки таможенного сбора из каталога с валютой по справочнику валют.
    /// </summary>
    public class RateSborDtoFactory
    {
        private readonly sprCurrency fCurrencies;

        public RateSborDtoFactory(sprCurrency currencies)
        {
            fCurrencies = currencies;
        }

        /// <summary>
        /// Ставки с латинским кодом (CurLat) и кратким наименованием (ShotName) их валюты; ставки
        /// без валюты или с валютой вне справочника остаются без них.
        /// </summary>
        public IEnumerable<RateSborDto> EnrichWithCurrency(IEnumerable<RateSborDto> rates)
        {
            foreach (RateSborDto rate in rates ?? Enumerable.Empty<RateSborDto>())
            {
                sprCurrencyRec currency = rate.TaxCurrencyId.HasValue ? fCurrencies?.GetCurrencyByID(rate.TaxCurrencyId.Value) : null;
                if (currency != null)
                {
                    rate.CurLat = currency.CodeLat;
                    rate.ShotName = currency.ShortName;
                }
                yield return rate;
            }
        }
    }
}
