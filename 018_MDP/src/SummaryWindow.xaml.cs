/*
 * Shows a summary table for one shipment: net weight, gross weight, number of places and one
 * invoiced-cost total per currency. Assigning DataSource subscribes to the shipment's change
 * notifications and builds the rows. Later changes to the three sum properties rebuild them, and
 * the refresh button does so on demand.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using BrokerDataClasses;
using System.Data.SqlClient;
using System.Data.EntityClient;
using System.Data;
using Microsoft.Win32;
using BrokerDataClasses.MDP;
using System.Windows.Controls.Primitives;
using Sector.Core;
using System.ComponentModel;

namespace MDP
{
    /// <summary>
    /// Логика взаимодействия для SummaryWindow.xaml
    /// </summary>
    public partial class SummaryWindow : Window
    {
        private BrokerDataClasses.MDP.ShipmentInfo fData;
        public BrokerDataClasses.MDP.ShipmentInfo DataSource
        {
            get { return fData; }
            set
            {
                if (fData == value)
                    return;
                fData = value;
                if (fData != null)
                {
                    // Removing before adding keeps a single handler on this object even if it is
                    // assigned again after another one.
                    fData.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(fData_PropertyChanged);
                    fData.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(fData_PropertyChanged);
                    Recalc();
                }
                else
                {
                    // A null source only empties the rows; Recalc is not called because it reads
                    // fData.
                    fList.Clear();
                }
            }
        }

        private void fData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only these three property names trigger a rebuild; any other change is ignored.
            if (e.PropertyName == "SumNetWeight" ||
                e.PropertyName == "SumGrossWeight" ||
                e.PropertyName == "SumInvoicedCost")
                Recalc();
        }

        private BindingList<KeyValuePair<string, decimal>> fList;
        public SummaryWindow()
        {
            InitializeComponent();
            fList = new BindingList<KeyValuePair<string, decimal>>();
        }

        /// <summary>
        /// Needs a non-null fData. The grid is detached while the rows are cleared and refilled,
        /// then reattached to the finished list.
        /// </summary>
        private void Recalc()
        {
            // перестроим таблицу
            grid.ItemsSource = null;
            fList.Clear();
            fList.Add(new KeyValuePair<string, decimal>("Вес НЕТТО", fData.SumNetWeight));
            fList.Add(new KeyValuePair<string, decimal>("Вес БРУТТО", fData.SumGrossWeight));
            fList.Add(new KeyValuePair<string, decimal>("Кол-во мест", fData.SumPlacesQuantity));
            // Adds one row per distinct currency code, sorted by code, each summing InvoicedCost
            // for the goods in that currency. For goods of 100 USD, 50 EUR and 20 USD, the rows
            // are "Стоимость, EUR" with 50, then "Стоимость, USD" with 120.
            fData.Goods.ToList().Select(s => s.Currency.Code).Distinct().OrderBy(s => s).ToList().ForEach(s =>
            {
                fList.Add(new KeyValuePair<string, decimal>("Стоимость, " + s, fData.Goods.Where(d => d.Currency.Code == s).Sum(d => d.InvoicedCost)));
            });
            grid.ItemsSource = fList;
        }

        private void button2_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            Recalc();
        }

    }
}
