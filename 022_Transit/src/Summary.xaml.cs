/*
 * Builds a read-only table of totals over the goods of the data source and shows it in a grid. The
 * constructor binds the grid to a BindingList once, so later Clear and Add calls on that list
 * update the grid directly. RefreshContent, which the button runs, sums package quantities,
 * container quantities and g35 over all goods. It also totals g42.Count for each currency code,
 * then rebuilds the list as caption/value string pairs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using BrokerDataClasses.Transit;

namespace Transit
{
    /// <summary>
    /// Interaction logic for Summary.xaml
    /// </summary>
    public partial class SummaryWindow : Window
    {
        /// <summary>
        /// Holds the grid's rows; the list instance is never replaced, only cleared and refilled,
        /// so the ItemsSource binding made in the constructor stays valid.
        /// </summary>
        private BindingList<KeyValuePair<String, String>> fSummaries;

        public SummaryWindow()
        {
            InitializeComponent();
            fSummaries = new BindingList<KeyValuePair<String, string>>();
            grid.ItemsSource = fSummaries;
        }

        /// <summary>
        /// Setting this does not refresh the table; RefreshContent must be called afterwards.
        /// </summary>
        public BrokerDataClasses.Transit.TD DataSource
        {
            get;
            set;
        }

        public void RefreshContent()
        {
            fSummaries.Clear();
            var aT = DataSource;
            var aQG31 = 0;
            var aCC = 0;
            var aQG35 = 0m;
            // Per-currency totals in first-seen order, found by linear search; e.g. goods with (A,
            // 10), (B, 5), (A, 3) give [(A, 13), (B, 5)].
            var aStoim = new List<KeyValuePair<String, decimal>>();
            bool aIsInList;

            if (aT != null)
            {
                for (int i = 0; i < aT.Goodys.Count; i++)
                {
                    aQG31 = aQG31 + aT.Goodys[i].g31.GoodsPacking.PackageQuantity;
                    aCC = aCC + aT.Goodys[i].g31.Containers.ContainerQuantity;

                    aQG35 = aQG35 + aT.Goodys[i].g35;

                    //Получаем сумму стоимостей по валютам
                    aIsInList = false;
                    foreach (var s in aStoim)
                    {
                        if (s.Key == aT.Goodys[i].g42.Currency.Code)
                        {
                            // KeyValuePair is immutable, so the entry is replaced in place; the
                            // break is needed because setting a List item invalidates the running
                            // foreach enumerator.
                            aStoim[aStoim.IndexOf(s)] =
                                new KeyValuePair<string, decimal>
                                (s.Key, s.Value + aT.Goodys[i].g42.Count);
                            aIsInList = true;
                            break;
                        }
                    }
                    if (aIsInList == false)
                    {
                        aStoim.Add(new KeyValuePair<string, decimal>(aT.Goodys[i].g42.Currency.Code, aT.Goodys[i].g42.Count));
                    }
                }
            }

            // These three rows are added even when DataSource is null, showing zeros and no
            // currency rows.
            fSummaries.Add(new KeyValuePair<string, string>("Колич. мест Гр 31", aQG31.ToString()));
            fSummaries.Add(new KeyValuePair<string, string>("Кол. контейнеров Гр 31", aCC.ToString()));
            fSummaries.Add(new KeyValuePair<string, string>("Вес брутто (КГ)", aQG35.ToString()));
            foreach (var s in aStoim)
            {
                // One row per currency code, in the order the codes first appeared among the
                // goods.
                fSummaries.Add(new KeyValuePair<string, string>("Стоимость (" + s.Key + ")", s.Value.ToString()));
            }
        }

        #region Event
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            RefreshContent();
        }
        #endregion
    }
}
