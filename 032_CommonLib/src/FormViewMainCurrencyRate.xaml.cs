/*
 * Window listing the main currency rates from an IBindingList. It shows a warning strip while any
 * rate is outdated. During a busy period it shows a busy indicator and overlay and disables the
 * refresh button. The refresh button only raises RefreshCurrencyRates, so whoever handles it must
 * reload the rates and set IsBusy. When IsBusy returns to false, the outdated warning is checked
 * again. On load it also tries to add a web request failure control from the currency connector.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using BrokerDataClasses;
using CommonLib.Controls;
using CurrencyLoad;

namespace CommonLib
{
    public partial class FormViewMainCurrencyRate : Window
    {
        public event EventHandler RefreshCurrencyRates;

        private bool isOutdatedCurrencyRatesWarningShown;

        private bool isBusy;

        public FormViewMainCurrencyRate()
        {
            InitializeComponent();
        }

        public BrokerSaveObject Document { get; set; }

        public IBindingList DataSource
        {
            get { return DataList.ItemsSource as IBindingList; }
            // Unsubscribing from the old list first keeps a replaced list from still calling into
            // this window.
            set
            {
                if (DataSource != null)
                    DataSource.ListChanged -= OnDataSourceOnListChanged;
                DataList.ItemsSource = value;
                // The outdated warning is checked right away so it matches the new list.
                if (DataSource != null)
                {
                    DataSource.ListChanged += OnDataSourceOnListChanged;
                    RefreshWebError();
                }
            }
        }

        public bool IsOutdatedCurrencyRatesWarningShown
        {
            get { return isOutdatedCurrencyRatesWarningShown; }
            set
            {
                // Repeated assignments of the same value skip the visibility update.
                if (isOutdatedCurrencyRatesWarningShown == value)
                    return;

                isOutdatedCurrencyRatesWarningShown = value;

                gridWebError.Visibility = isOutdatedCurrencyRatesWarningShown
                    ? Visibility.Visible
                    : Visibility.Collapsed;
            }
        }

        public bool IsBusy
        {
            get { return isBusy; }
            set
            {
                if (isBusy == value)
                    return;

                // The field is set before RefreshWebError runs, because that method returns early
                // while it is still true.
                isBusy = value;

                busyCurrency.IsActive = isBusy;
                bRefreshRates.IsEnabled = !isBusy;

                overlayRectangle.Visibility = isBusy ? Visibility.Visible : Visibility.Collapsed;

                if (!isBusy)
                    RefreshWebError();
            }
        }

        private void RefreshWebError()
        {
            // The warning is left as is during loading; the IsBusy setter checks it again once
            // loading ends.
            if (isBusy)
                return; 

            // Only a BindingList<CurrencyInfo> is checked; any other list type leaves the warning
            // unchanged.
            var result = DataSource as BindingList<CurrencyInfo>;
            if (result == null) return;

            IsOutdatedCurrencyRatesWarningShown = result.Any(a => a.Status == CurrencyInfo.RateType.OUTDATED);
        }

        private void OnDataSourceOnListChanged(object sender, ListChangedEventArgs args)
        {
            // A Status change does not update the warning here. Instead it clears and reassigns
            // ItemsSource, so the grid rebuilds its rows and re-runs status-based converters such
            // as the row brush.
            if (args.ListChangedType == ListChangedType.ItemChanged && args.PropertyDescriptor?.Name == "Status")
            {
                var ia = DataList.ItemsSource;
                DataList.ItemsSource = null;
                DataList.ItemsSource = ia;
            }
            else if (args.ListChangedType == ListChangedType.Reset)
            {
                // A Reset, as when the whole list is replaced in place, is the list change that
                // checks the warning again.
                RefreshWebError();
            }
        }

        public void RefreshCurrency()
        {
            // Clearing and reassigning ItemsSource makes the grid rebuild its rows from the
            // current data.
            var ia = DataList.ItemsSource;
            DataList.ItemsSource = null;
            DataList.ItemsSource = ia;
        }

        private void bRefreshRates_Click(object sender, RoutedEventArgs e)
        {
            RefreshCurrencyRates?.Invoke(this, e);
        }

        private class CurRate
        {
            public string CurName { get; set; }
            public double Rate { get; set; }
            public DateTime Date { get; set; }
            public string DateString => Date.ToShortDateString();

            /// <summary>
            /// Pink flags a rate dated before today; a rate from today or later gets a transparent
            /// background.
            /// </summary>
            public Brush Background
            {
                get
                {
                    return (Date >= DateTime.Today) ? Brushes.Transparent : Brushes.Pink;
                }
            }
        }

        private void FormViewMainCurrencyRate_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Once the window is sized manually, it stays where the user put it.
            if (SizeToContent == SizeToContent.Manual)
                return;

            // The right edge is kept 20 pixels from the primary screen's right side; for example,
            // a 1920-wide screen and a 400-wide window give Left 1500.
            Left = SystemParameters.PrimaryScreenWidth - e.NewSize.Width - 20;
            Top = 50;
        }

        private void FormViewMainCurrencyRate_OnLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Any failure while building the connector or its control is swallowed, so the
                // window still opens without that control.
                var currencyInterface = new CurrencyInterface(AppData.Connection);
                xContent.Children.Add(currencyInterface.GetCurrencyConnector().GetWebRequestFailureUserControl());
            }
            catch
            {
                // ignored
            }
        }
    }
}
