/*
 * Converts catalogue Rate objects into RateInfo records, copying their fields and adding each
 * rate's display text, built with the currency and unit dictionaries passed to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrokerDataClasses.Spr;
using Cat.Desktop.SDK.Entities;

namespace BrokerDataClasses
{
    /// <summary>
    /// Ставки расчёта платежей (RateInfo) из ставок каталога, с текстом ставки по справочникам валют и единиц.
    /// </summary>
    public class RateInfoFactory
    {
        private readonly sprCurrency fCurrencies;

        private readonly sprUnits fUnits;

        public RateInfoFactory(sprCurrency currencies, sprUnits units)
        {
            fCurrencies = currencies;
            fUnits = units;
        }

        /// <summary>
        /// This is a lazy iterator: nothing is converted until the result is enumerated, and each
        /// enumeration creates new RateInfo objects.
        /// </summary>
        public IEnumerable<RateInfo> FromCatRates(List<Rate> rates)
        {
            // A null list yields no rates.
            foreach (Rate rate in rates ?? new List<Rate>())
            {
                // Missing unit or currency ids become Guid.Empty, and missing dates become
                // DateTime.MinValue, which means no bound.
                RateInfo info = new RateInfo
                {
                    ID = rate.Id,
                    GroupeCode = rate.GroupeCode,
                    Comment = rate.Comment,
                    PaymentCode = rate.PaymentCode,
                    TaxAdvalor = rate.TaxAdvalor,
                    TaxSpecific = rate.TaxSpecific,
                    TaxBase = rate.TaxBase,
                    TaxSign = (byte)rate.TaxSign,
                    TaxUnitID = rate.TaxUnitId ?? Guid.Empty,
                    TaxCurrencyID = rate.TaxCurrencyId ?? Guid.Empty,
                    HasException = rate.HasException,
                    BeginDate = rate.BeginDate ?? DateTime.MinValue,
                    EndDate = rate.EndDate ?? DateTime.MinValue,
                    IsVTO = rate.VTO_sign,
                    ChildPref = rate.Pref,
                    ReducedNdsDocCodes = rate.ReducedNdsDocCodes,
                    AddCode = rate.AddCode,
                };
                // The text is built only after every field is set, from the completed info.
                info.TRStr = Rates.GetRateString(info, fCurrencies, fUnits);
                yield return info;
            }
        }
    }
}
