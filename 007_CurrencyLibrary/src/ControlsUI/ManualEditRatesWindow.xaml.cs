using System;
using System.Collections.Generic;
using System.Windows;
using CurrencyLibrary.Core;

namespace CurrencyLibrary.ControlsUI
{
    /// <summary>
    /// Manual entry of the rates against the base currency for one day; saving stores the
    /// changed rows and closes the dialog with true.
    /// </summary>
    public partial class ManualEditRatesWindow : Window
    {
        private readonly List<RateManualEditItem> items;
        private readonly DateTime date;

        public ManualEditRatesWindow(string baseCurrency, DateTime date)
        {
            InitializeComponent();
            this.date = date;
            xDate.Text = string.Format("Курсы к {0} на {1}", baseCurrency, date.ToShortDateString());
            items = SQLWorker.GetRateManulEditItems(baseCurrency);
            xItems.ItemsSource = items;
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            xItems.CommitEdit(System.Windows.Controls.DataGridEditingUnit.Row, true);
            try
            {
                SQLWorker.SaveRateManualEditItems(items, date);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK);
                return;
            }
            DialogResult = true;
        }
    }
}
