using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using BrokerDataClasses;

namespace Broker
{
    /// <summary>
    /// The main window's currency-rates window.
    /// </summary>
    public partial class MainWindow
    {
        /// <summary>
        /// Shows the rates window: any open one is replaced. It shows the rates of the document of
        /// the selected tab (as a tab switch does) and reloads them from the catalogue on request.
        /// </summary>
        private void ShowCurrency()
        {
            if (fCurrencyWindow != null)
            {
                fCurrencyWindow.Close();
                fCurrencyWindow = null;
            }
            if (fData == null && fKTS == null && fKDT == null && fKdtkts == null && fPGC == null && fDTS2 == null)
                return;

            var window = new CommonLib.FormViewMainCurrencyRate { Owner = this, Title = "Курсы валют (ДТ)" };
            window.Closed += (sender, args) =>
            {
                if (fCurrencyWindow == window)
                    fCurrencyWindow = null;
            };
            window.RefreshCurrencyRates += async (sender, args) =>
            {
                var rates = window.DataSource as BindingList<CurrencyInfo>;
                if (rates == null)
                    return;
                DateTime date = (window.Document as BrokerDataClasses.GTD)?.CurrencyDate ?? DateTime.Today;
                window.IsBusy = true;
                try
                {
                    var loaded = await Task.Run(() => ReadCurrencyRates(rates, date));
                    for (int i = 0; i < rates.Count && i < loaded.Length; i++)
                    {
                        if (loaded[i] == null)
                            continue;
                        rates[i].Rate = loaded[i].Rate;
                        rates[i].Quantity = loaded[i].Quantity;
                        rates[i].Date = loaded[i].Date;
                        rates[i].Status = loaded[i].Date.Date == date.Date ? CurrencyInfo.RateType.MAIN : CurrencyInfo.RateType.OUTDATED;
                    }
                    rates.ResetBindings();
                }
                finally
                {
                    window.IsBusy = false;
                }
            };
            fCurrencyWindow = window;
            if (fData != null)
            {
                window.DataSource = fData.CurrencyList.List;
                window.Document = fData;
            }
            // The tab switch points the window at the rates of the selected tab's document.
            Tabs_SelectionChanged(Tabs, null);
            window.Show();
        }

        /// <summary>
        /// The cost tables' rates button (TableCosts.OpenCurrencyList): the rates window, as ShowCurrency
        /// opens it, on the given currency list of the table's document.
        /// </summary>
        private void ShowCurrency(CurrencyList list)
        {
            ShowCurrency();
            if (fCurrencyWindow != null && list != null)
                fCurrencyWindow.DataSource = list.List;
        }

        /// <summary>
        /// The catalogue rate (in tenge, code 398) of each currency of the list on the date; null
        /// where the catalogue has none.
        /// </summary>
        private static CurrencyInfo[] ReadCurrencyRates(IList<CurrencyInfo> rates, DateTime date)
        {
            var result = new CurrencyInfo[rates.Count];
            for (int i = 0; i < result.Length; i++)
            {
                if (!string.IsNullOrEmpty(rates[i].Code))
                    result[i] = CurrencyRate.GetCurrencyRate("398", rates[i].Code, date);
            }
            return result;
        }
    }
}
