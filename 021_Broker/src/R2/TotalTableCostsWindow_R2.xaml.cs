using System;
using System.Windows;
using BrokerDataClasses;

namespace Broker.R2
{
    /// <summary>
    /// The general cost table of the second resolution: its rows (sum, currency, allocation) are
    /// edited in the grid; Recalculate and OK allocate them over the goods.
    /// </summary>
    public partial class TotalTableCostsWindow_R2 : Window
    {
        private readonly Action<string> fPlaceChanged;
        private TableCosts fDataSource;

        /// <param name="openCurrencyFirst">The callers open the window from box 23 (true) or box 12 (false); the window shows the same rows either way.</param>
        /// <param name="placeChanged">Told the new DTS arrival place when it is typed; null when the document has no DTS.</param>
        public TotalTableCostsWindow_R2(bool openCurrencyFirst, Action<string> placeChanged)
        {
            InitializeComponent();
            fPlaceChanged = placeChanged;
            tbPlace.IsEnabled = placeChanged != null;
        }

        public TableCosts DataSource
        {
            get { return fDataSource; }
            set
            {
                fDataSource = value;
                grid.ItemsSource = value?.TotalCostList;
            }
        }

        private void tbPlace_LostFocus(object sender, RoutedEventArgs e)
        {
            if (fPlaceChanged != null && !string.IsNullOrEmpty(tbPlace.Text))
            {
                fPlaceChanged(tbPlace.Text);
            }
        }

        private void bRecalc_Click(object sender, RoutedEventArgs e)
        {
            DataSource?.RecalcGoodys();
            grid.RefreshData();
        }

        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            DataSource?.RecalcGoodys();
            Close();
        }
    }
}
