/*
 * Window that shows a CurrencyList for viewing and editing. Assigning DataSource fills the grid
 * from the list's List and makes the list the data context of the euro rate, date and code
 * editors. Editing a rate then flags it as manual: TextChanged on a grid row marks that
 * CurrencyInfo, and TextChanged on the euro rate marks the list's EuroSborStatus.
 */
using BrokerDataClasses;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace CommonLib
{
    public partial class FormViewCurrencyRate : Window
    {
        public FormViewCurrencyRate()
        {
            InitializeComponent();
        }

        private CurrencyList _dataSource;

        public CurrencyList DataSource
        {
            get { return _dataSource; }
            set
            {
                // A null value throws on value.List after the field has already been stored.
                _dataSource = value;
                DataList.ItemsSource = value.List;
                // A binding with a Source but no Path yields the source object itself, so the
                // editor's data context becomes the whole CurrencyList.
                euroRate.SetBinding(DataContextProperty, new Binding() { Source = value });

                euroDate.SetBinding(FrameworkElement.DataContextProperty, new Binding() { Source = value });
                euroCode.SetBinding(FrameworkElement.DataContextProperty, new Binding() { Source = value });

            }
        }

        private void TextBoxBase_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            CommonControl.NumericEdit ne = sender as CommonControl.NumericEdit;
            if (ne != null)
            {
                // The row editor's data context is the CurrencyInfo shown in that row, and any
                // text change in it sets the row's status to Manual.
                CurrencyInfo ci = ne.DataContext as CurrencyInfo;
                if (ci != null)
                    ci.Status = CurrencyInfo.RateType.Manual;
            }
        }

        private void EuroRate_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            var ne = sender as CommonControl.NumericEdit;
            if (ne == null)
                return;
            if (ne.DataContext is CurrencyList ci)
                ci.EuroSborStatus = CurrencyInfo.RateType.Manual;
        }

        /// <summary>
        /// Gives callers access to the window's date editor.
        /// </summary>
        public CommonControl.DateEditor DateEditor { get { return eDate; } }
    }

}
