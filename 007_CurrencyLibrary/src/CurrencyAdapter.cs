/*
 * Implements ICurrencyConnector on top of a shared database context in Core.Database.
 * Initialization stores a SQL connection, proxy and country-program object, which ShowDialog hands
 * to a new MainWindow control. CurrencyRate looks up a stored rate for an exact day, can fetch
 * rates from the web first, falls back to the latest earlier rate, and otherwise returns a
 * placeholder. Call Initialization before CurrencyRate, because the context is created lazily from
 * Connection. Finalization clears only Connection.
 */
using System;
using System.Linq;
using System.Data.SqlClient;
using CurrencyExtension;
using System.Windows.Controls;
using CurrencyLibrary.Core;
using CurrencyLibrary.Model;

namespace CurrencyLibrary
{
    public class CurrencyAdapter : ICurrencyConnector
    {
        /// <summary>
        /// Null until Initialization runs; ShowDialog and CurrencyRate both pass it on as is.
        /// </summary>
        SqlConnection Connection;
        IProxy proxy;
        IRequestCountryProgram requestCountryProgram;

        public void Initialization(SqlConnection connection, IProxy proxy, IRequestCountryProgram requestCountryProgram)
        {
            this.Connection = connection;
            this.proxy = proxy;
            this.requestCountryProgram = requestCountryProgram;
        }

        public void Finalization()
        {
            Connection = null;
        }

        public UserControl ShowDialog()
        {
            return new MainWindow(Connection, proxy, requestCountryProgram);
        }

        public UserControl GetWebRequestFailureUserControl()
        {
            return new UserControl() { Content = new TextBlock() { Text = "Не удалось получить курсы валют из сети. Проверьте подключение к интернету и настройки прокси-сервера.", TextWrapping = System.Windows.TextWrapping.Wrap } };
        }

        public CurrencyRate CurrencyRate(DateTime date, string baseCurrencyCode, string foreignCurrencyCode, bool isAutoUpdate = false)
        {
            // Codes that differ only in letter case give a 1:1 rate for the requested date without
            // touching the database.
            if (baseCurrencyCode.ToLower() == foreignCurrencyCode.ToLower())
            {
                return new CurrencyExtension.CurrencyRate() { BaseCode = baseCurrencyCode, BaseQty = 1, EventDate = date, ForeignCode = foreignCurrencyCode, ForeignQty = 1, IsManual = false };
            }

            // Drops the time of day by formatting and re-parsing with the current culture, so a
            // time of 14:30 becomes 00:00 of the same day and can equal stored rate dates.
            DateTime EventDate = Convert.ToDateTime(date.ToShortDateString());

            CurrencyRate result = new CurrencyRate() { BaseCode = baseCurrencyCode, ForeignCode = foreignCurrencyCode };

            // The context is shared and created on first use; if it still cannot be created, the
            // method returns null instead of throwing.
            if (CurrencyLibrary.Core.Database.context == null)
            {
                CurrencyLibrary.Core.Database.InitializeApplication(Connection);
            }

            if (CurrencyLibrary.Core.Database.context == null)
            {
                return null;
            }

            // Unknown codes throw; the Alpha3 match here is not made case-insensitive as the check
            // above is.
            CurrencyLibrary.Model.Currencies baseCurrency = CurrencyLibrary.Core.Database.context.Currencies.FirstOrDefault(s => s.Alpha3 == baseCurrencyCode);
            if (baseCurrency == null)
            {
                throw new Exception("Базовая валюта задана не корректно!");
            }

            CurrencyLibrary.Model.Currencies foreignCurrency = CurrencyLibrary.Core.Database.context.Currencies.FirstOrDefault(s => s.Alpha3 == foreignCurrencyCode);
            if (foreignCurrency == null)
            {
                throw new Exception("Иностранная валюта задана не корректно!");
            }

            CurrencyLibrary.Model.CurrencyRates cur_rate = CurrencyLibrary.Core.Database.context.CurrencyRates.FirstOrDefault(s => s.CurrencyForeignID == foreignCurrency.ID && s.CurrencyBaseID == baseCurrency.ID && s.EventDate == EventDate);

            if (cur_rate == null)
            {
                if (isAutoUpdate)
                {
                    // The web fetch happens only on request and only when no rate exists for the
                    // exact day.
                    WebWorker.SaveFromWeb(EventDate, proxy, requestCountryProgram);
                }
               
                // Repeats the exact-day query after the fetch, so rows added in the meantime are
                // found.
                CurrencyLibrary.Model.CurrencyRates cr = CurrencyLibrary.Core.Database.context.CurrencyRates.FirstOrDefault(s => s.CurrencyForeignID == foreignCurrency.ID && s.CurrencyBaseID == baseCurrency.ID && s.EventDate == EventDate);

                if (cr == null)
                {
                    // Falls back to the newest rate dated on or before the day; the result then
                    // carries that older EventDate rather than the requested one.
                    cr = CurrencyLibrary.Core.Database.context.CurrencyRates.Where(s => s.CurrencyForeignID == foreignCurrency.ID && s.CurrencyBaseID == baseCurrency.ID && s.EventDate <= EventDate).OrderByDescending(s => s.EventDate).FirstOrDefault();
                }

                cur_rate = cr;
            }

            if (cur_rate != null)
            {
                result.EventDate = cur_rate.EventDate;
                result.BaseQty = (double)(double)cur_rate.BaseQty;
                result.ForeignQty = cur_rate.ForeignQty;
                result.IsManual = cur_rate.IsManual;
                return result;
            }
            else
            {
                cur_rate = CurrencyLibrary.Core.Database.context.CurrencyRates.Where(s => s.CurrencyForeignID == foreignCurrency.ID && s.CurrencyBaseID == baseCurrency.ID && s.EventDate <= EventDate).OrderByDescending(s => s.EventDate).FirstOrDefault();
                if (cur_rate != null)
                {
                    result.EventDate = cur_rate.EventDate;
                    result.BaseQty = (double)(double)cur_rate.BaseQty;
                    result.ForeignQty = cur_rate.ForeignQty;
                    result.IsManual = cur_rate.IsManual;
                    return result;
                }
            }

            // With no rate on or before the day, the result has DateTime.MinValue, BaseQty 0 and
            // IsManual true, so callers can tell that no rate was found.
            result.EventDate = DateTime.MinValue;
            result.BaseQty = 0;
            result.ForeignQty = 1;
            result.IsManual = true;
            return result;
        }
    }
}
