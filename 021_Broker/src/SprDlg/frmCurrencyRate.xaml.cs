/*
 * Shows currency rates with one tab for each country in a CurrencyRate instance, a grid of its
 * List, and a date editor bound to its Date. Picking a tab sets CountryCode from the country at
 * the same index, then rebinds the grid.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using BrokerDataClasses;
using DevExpress.Xpf.Core;

namespace Broker.SprDlg
{
    /// <summary>
    /// Логика взаимодействия для CurrencyRate.xaml
    /// </summary>
    public partial class frmCurrencyRate : Window
    {
        /// <summary>
        /// The single CurrencyRate behind the tabs, grid and date editor, created in the
        /// constructor.
        /// </summary>
        private CurrencyRate fList;

        public frmCurrencyRate()
        {
            InitializeComponent();
            fList = new CurrencyRate();
            // Tabs must be built before the grid and date editor are bound, and they follow
            // CountryList order.
            InitializeItems();

            gridRate.ItemsSource = fList.List;

            eDate.DateTime = fList.Date;
            Binding lBinding = new Binding("Date");
            lBinding.Source = fList;
            lBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            eDate.SetBinding(DevExpress.Xpf.Editors.DateEdit.DateTimeProperty, lBinding);

        }
        /// <summary>
        /// Tab i gets CountryList[i]'s name, so a tab's index can be used directly as an index into
        /// CountryList.
        /// </summary>
        public void InitializeItems()
        {
            DXTabItem lTabItem;
            for (int i = 0; i < fList.CountryList.Count; i++)
            {
                lTabItem = new DXTabItem();
                lTabItem.Header = fList.CountryList[i].Name;
                TCCountry.Items.Add(lTabItem);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void TCCountry_SelectionChanged(object sender, TabControlSelectionChangedEventArgs e)
        {
            // Clearing ItemsSource and assigning it again makes the grid re-read fList.List after
            // CountryCode changes, even when it is the same object.
            gridRate.ItemsSource = null;
            fList.CountryCode = fList.CountryList[TCCountry.SelectedIndex].Code;
            gridRate.ItemsSource = fList.List;
        }

        private void bAdd_Click(object sender, RoutedEventArgs e)
        {
        }

    }
}
