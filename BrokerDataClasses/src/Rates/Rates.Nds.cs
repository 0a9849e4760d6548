using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using BrokerDataClasses.Spr;

namespace BrokerDataClasses
{
    public static partial class Rates
    {
        /// <summary>
        /// Выбор одной ставки из предложенных для товара: спрашивает UIService.ChooseRateDelegate, без него -
        /// UIService.SelectRatesDelegate; без обоих (и без ставок) ставка не выбрана (null).
        /// </summary>
        public static RateInfo ChooseRate(GTDGoody goody, int goodyNum, RateType rateType, string tnved, DateTime date, string countryCode,
            Guid currencyID, BindingList<RateInfo> rates, int osn, string preference, string paymentModeCode, string[] documentCodes)
        {
            if (rates == null || rates.Count == 0)
                return null;
            if (UIService.ChooseRateDelegate != null)
                return UIService.ChooseRateDelegate(new RateChoiceRequest { RateType = rateType, Rates = rates });
            if (UIService.SelectRatesDelegate != null)
                return UIService.SelectRatesDelegate(rateType, goodyNum, tnved, rates);
            return null;
        }

        /// <summary>
        /// Текст ставки: адвалорная часть в процентах и специфическая - сумма, валюта, за количество единиц
        /// ("5%", "0,5 EUR за 1 кг", "10% + 0,5 EUR за 1 кг"); валюта и единица - краткие наименования из справочников.
        /// </summary>
        public static string GetRateString(RateInfo rate, sprCurrency currencies, sprUnits units)
        {
            if (rate == null)
                return string.Empty;
            List<string> parts = new List<string>();
            if (rate.TaxAdvalor != 0m || rate.TaxSpecific == 0m)
                parts.Add(GetAdvalorString(rate));
            if (rate.TaxSpecific != 0m)
            {
                string currency = rate.TaxCurrencyID != Guid.Empty ? currencies?.GetCurrencyByID(rate.TaxCurrencyID)?.ShortName : null;
                string unit = rate.TaxUnitID != Guid.Empty ? units?.List?.OfType<sprUnitsRec>().FirstOrDefault(u => u.ID == rate.TaxUnitID)?.ShortName : null;
                string text = rate.TaxSpecific.ToString("0.####", CultureInfo.CurrentCulture);
                if (!string.IsNullOrEmpty(currency))
                    text += " " + currency;
                if (!string.IsNullOrEmpty(unit))
                    text += " за " + (rate.TaxBase != 0m ? rate.TaxBase : 1m).ToString("0.####", CultureInfo.CurrentCulture) + " " + unit;
                parts.Add(text);
            }
            return string.Join(" + ", parts);
        }

        /// <summary>
        /// Текст адвалорной части ставки ("5%").
        /// </summary>
        internal static string GetAdvalorString(RateInfo rate)
        {
            return rate.TaxAdvalor.ToString("0.####", CultureInfo.CurrentCulture) + "%";
        }
    }
}
