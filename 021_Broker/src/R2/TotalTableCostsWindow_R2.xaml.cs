using System;
using System.Windows;
using BrokerDataClasses;

namespace Broker.R2
{
    /// <summary>
    /// The general cost table of the second resolution. OK allocates the sums over the goods; a
    /// changed DTS arrival place is told to the caller.
    /// </summary>
    public partial class TotalTableCostsWindow_R2 : Window
    {
        private readonly Action<string> fPlaceChanged;
        private string fPlaceOnOpen;

        /// <param name="openCurrencyFirst">Opens the document's currency rates as soon as the window is shown.</param>
        /// <param name="placeChanged">Told the new DTS arrival place when it was changed; null when the document has no DTS.</param>
        public TotalTableCostsWindow_R2(bool openCurrencyFirst, Action<string> placeChanged)
        {
            InitializeComponent();
            fPlaceChanged = placeChanged;
            Loaded += (sender, args) =>
            {
                if (openCurrencyFirst && DataSource != null)
                {
                    DataSource.OpenCurrencyList();
                }
            };
        }

        public TableCosts DataSource
        {
            get { return ucTotalTableCosts1.DataSource; }
            set
            {
                ucTotalTableCosts1.DataSource = value;
                fPlaceOnOpen = value?.DTSPlaceName;
            }
        }

        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            DataSource?.NeedResetCalc();
            Close();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            if (DataSource == null)
            {
                return;
            }
            ucTotalTableCosts1.UnhandledCurrencyChanged();
            if (fPlaceChanged != null && DataSource.DTSPlaceName != fPlaceOnOpen)
            {
                fPlaceChanged(DataSource.DTSPlaceName);
            }
        }
    }
}
