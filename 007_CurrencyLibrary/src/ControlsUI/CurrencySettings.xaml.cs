/*
 * Lets the user view, filter and reorder a grid of currency settings, and switch all currencies on
 * or off at once. Initialize loads rows from SQLWorker and reapplies the text filter. Each Move
 * handler rewrites OrderView values on Database.context Currencies, submits them and calls
 * Initialize to reload the grid. It then selects the moved row again by CurrenciesID and scrolls
 * to it through FocusItem. The search filter is rebuilt from the text box on key and input events,
 * and isAllDesabled carries the all-currencies toggle state from one click to the next.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

using CurrencyLibrary.Core;

namespace CurrencyLibrary.ControlsUI
{
    /// <summary>
    /// Логика взаимодействия для CurrencySettings.xaml
    /// </summary>
    public partial class CurrencySettings : UserControl
    {
        /// <summary>
        /// True means the next CheckUncheck click passes true to SQLWorker.CheckUncheckCurrencies
        /// and shows the checked image; each click flips it.
        /// </summary>
        public bool isAllDesabled = true;

        public CurrencySettings()
        {
            InitializeComponent();

            // The toggle image starts in the state SQLWorker.CheckEnableStatus reports.
            if (SQLWorker.CheckEnableStatus())
                xEnable_Disable.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/CurrencyLibrary;component/Images/checked_checkbox.png", UriKind.Absolute));
            else
                xEnable_Disable.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/CurrencyLibrary;component/Images/unchecked_checkbox.png", UriKind.Absolute));
        }

        public void Initialize()
        {
            // The grid's DataContext gets a fresh SettingsCurrency while its rows come from
            // ItemsSource; FilterNow then applies the current search text to the reloaded rows.
            var ratesdate = new SettingsCurrency();
            xRatesGrid.DataContext = ratesdate;
            xRatesGrid.ItemsSource = SQLWorker.GetSettingsCurrency("057");
            FilterNow();
        }

        private void MoveToFirst(object sender, MouseButtonEventArgs e)
        {
            var curItem = new SettingsCurrency();

            if (xRatesGrid.SelectedItem != null)
            {
                curItem = xRatesGrid.SelectedItem as SettingsCurrency;
                // Index i is the currency's position when sorted by OrderView.
                var allCurrencies = Database.context.Currencies.OrderBy(s => s.OrderView).ToList();

                // Each currency before the selected one takes its successor's OrderView, moving
                // one place down, and the selected one gets 1; if it is already first, nothing
                // changes. Example: OrderViews 1,2,3 with the third selected become 2 and 3 for
                // the first two and 1 for it.
                for (int i = 0; i < allCurrencies.Count; i++)
                {
                    if (allCurrencies[0].ID == curItem.CurrenciesID)
                        break;
                    if (i > 0 && allCurrencies[i].ID == curItem.CurrenciesID)
                    {
                        var id = allCurrencies[i].OrderView.Value;
                        allCurrencies[i].OrderView = 1;
                        break;
                    }
                    allCurrencies[i].OrderView = allCurrencies[i+1].OrderView;
                }
            }
            // Changes are submitted and the grid reloaded even when no row was selected; the
            // reload drops the selection, so the moved row is found again by CurrenciesID.
            Database.context.SubmitChanges();
            Initialize();

            if (curItem.CurrenciesID != Guid.Empty)
            {
                xRatesGrid.SelectedItem = (xRatesGrid.ItemsSource as IEnumerable<SettingsCurrency>).FirstOrDefault(s => s.CurrenciesID == curItem.CurrenciesID);
                FocusItem();
            }
        }

        private void MoveToPred(object sender, MouseButtonEventArgs e)
        {
            var curItem = new SettingsCurrency();
            if (xRatesGrid.SelectedItem != null)
            {
                curItem = xRatesGrid.SelectedItem as SettingsCurrency;
                var allCurrencies = Database.context.Currencies.OrderBy(s => s.OrderView).ToList();
                // Swaps OrderView with the previous currency, and the first one (i = 0) stays put.
                // Example: a predecessor with 4 and the selected row with 5 end up with 5 and 4.
                for (int i = 0; i < allCurrencies.Count; i++)
                {
                    if (i > 0 && allCurrencies[i].ID == curItem.CurrenciesID)
                    {
                        int? tmp = allCurrencies[i].OrderView.Value;
                        allCurrencies[i].OrderView = allCurrencies[i - 1].OrderView;
                        allCurrencies[i - 1].OrderView = tmp;
                    }
                }
            }
            Database.context.SubmitChanges();
            Initialize();

            if (curItem.CurrenciesID != Guid.Empty)
            {
                xRatesGrid.SelectedItem = (xRatesGrid.ItemsSource as IEnumerable<SettingsCurrency>).FirstOrDefault(s => s.CurrenciesID == curItem.CurrenciesID);
                FocusItem();
            }
        }

        private void MoveToNext(object sender, MouseButtonEventArgs e)
        {
            var curItem = new SettingsCurrency();
            if (xRatesGrid.SelectedItem != null)
            {
                curItem = xRatesGrid.SelectedItem as SettingsCurrency;
                var allCurrencies = Database.context.Currencies.OrderBy(s => s.OrderView).ToList();

                // Swaps OrderView with the next currency, and the last one stays put. Example: the
                // selected row with 2 and the next with 3 end up with 3 and 2.
                for (int i = 0; i < allCurrencies.Count; i++)
                {
                    if (i < allCurrencies.Count - 1 && allCurrencies[i].ID == curItem.CurrenciesID)
                    {
                        int? tmp = allCurrencies[i].OrderView.Value;
                        allCurrencies[i].OrderView = allCurrencies[i + 1].OrderView;
                        allCurrencies[i + 1].OrderView = tmp;
                    }
                }
                
            }
            Database.context.SubmitChanges();
            Initialize();

            if (curItem.CurrenciesID != Guid.Empty)
            {
                xRatesGrid.SelectedItem = (xRatesGrid.ItemsSource as IEnumerable<SettingsCurrency>).FirstOrDefault(s => s.CurrenciesID == curItem.CurrenciesID);
                FocusItem();
            }
        }

        /// <summary>
        /// Moves the selected currency to the bottom. Walking backwards, each entry after it takes
        /// its predecessor's OrderView, and the selected one is given the former last OrderView.
        /// </summary>
        private void MoveToLast(object sender, MouseButtonEventArgs e)
        {
            var curItem = new SettingsCurrency();
            if (xRatesGrid.SelectedItem != null)
            {
                curItem = xRatesGrid.SelectedItem as SettingsCurrency;
                var allCurrencies = Database.context.Currencies.OrderBy(s => s.OrderView).ToList();

                // The largest OrderView is read before any shifting, since the loop overwrites the
                // tail values.
                var lastOv = allCurrencies.Max(s => s.OrderView);
                for (int i = allCurrencies.Count - 1; i >= 0 ; i--)
                {
                    // A currency already last leaves all values unchanged. Example: 1,2,3 with the
                    // first selected: the third takes 2, the second takes 1, and the selected one
                    // takes 3.
                    if (allCurrencies[allCurrencies.Count - 1].ID == curItem.CurrenciesID)
                        break;
                    if (i < allCurrencies.Count - 1 && allCurrencies[i].ID == curItem.CurrenciesID)
                    {
                        var maxOv = allCurrencies[i].OrderView.Value;
                        allCurrencies[i].OrderView = lastOv;
                        break;
                    }
                    allCurrencies[i].OrderView = allCurrencies[i-1].OrderView;
                }
                
            }
            Database.context.SubmitChanges();
            Initialize();
            if (curItem.CurrenciesID != Guid.Empty)
            {
                xRatesGrid.SelectedItem = (xRatesGrid.ItemsSource as IEnumerable<SettingsCurrency>).FirstOrDefault(s => s.CurrenciesID == curItem.CurrenciesID);
                FocusItem();
            }
        }

        private void CheckUncheck(object sender, MouseButtonEventArgs e)
        {
            // The current flag is passed to CheckUncheckCurrencies before it is flipped, so
            // successive clicks alternate true and false; Initialize then reloads the rows to show
            // the new state.
            if (isAllDesabled)
            {
                SQLWorker.CheckUncheckCurrencies(isAllDesabled);
                (sender as Image).Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/CurrencyLibrary;component/Images/checked_checkbox.png", UriKind.Absolute));
                isAllDesabled = false;
                (sender as Image).ToolTip = "Снять выделение";
            }
            else
            {
                SQLWorker.CheckUncheckCurrencies(isAllDesabled);
                (sender as Image).Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/CurrencyLibrary;component/Images/unchecked_checkbox.png", UriKind.Absolute));
                isAllDesabled = true;
                (sender as Image).ToolTip = "Выделить все";
            }
            Initialize();
        }

        public void FocusItem()
        {
            // Stepping SelectedIndex forward and back selects the same row again through two
            // selection changes; ScrollIntoView then brings that row on screen.
            if (xRatesGrid.SelectedIndex != -1)
            {
                xRatesGrid.SelectedIndex = xRatesGrid.SelectedIndex + 1;
                xRatesGrid.SelectedIndex = xRatesGrid.SelectedIndex - 1;
            }
            if (xRatesGrid.SelectedItem != null)
                xRatesGrid.ScrollIntoView(xRatesGrid.SelectedItem);
        }

        private void ImageBlur(object sender, MouseEventArgs e)
        {
            (sender as Image).Opacity = 0.8;
        }

        private void ImageDef(object sender, MouseEventArgs e)
        {
            (sender as Image).Opacity = 1;
        }

        private void Filter_KeyUp(object sender, KeyEventArgs e)
        {
            // PreviewTextInput and KeyDown fire before the TextBox text changes, so they filter on
            // the old text. This re-filter on key up picks up the new text after any key.
            FilterNow();
        }

        private void FilterNow()
        {
            string searchText = (xFillterText.Text);

            // Matching is a case-insensitive substring test on Alpha3 or Name, and empty text
            // matches every row. The text is captured when the filter is set, so the filter must
            // be rebuilt after each change.
            xRatesGrid.Items.Filter = obj =>
            {
                var item = (SettingsCurrency)obj;
                var alf = item.Alpha3.ToLower();
                var name = item.Name.ToLower();
                return (alf.Contains(searchText.ToLower()) || name.Contains(searchText.ToLower()));
            };
        }

        private void Filter_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Builds the same filter as FilterNow, written out inline.
            string searchText = (xFillterText.Text);

            xRatesGrid.Items.Filter = obj =>
            {
                var item = (SettingsCurrency)obj;
                var alf = item.Alpha3.ToLower();
                var name = item.Name.ToLower();
                return (alf.Contains(searchText.ToLower()) || name.Contains(searchText.ToLower()));
            };
        }

        private void Filter_Input(object sender, TextCompositionEventArgs e)
        {
            FilterNow();
        }

        private void Filter_KeyDown(object sender, KeyEventArgs e)
        {
            FilterNow();
        }
    }
}
