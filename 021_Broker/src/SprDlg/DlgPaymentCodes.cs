/*
 * Shows payment code records in a grid grouped by payment group name, and serves either as a
 * browsable list or as a picker. DataSource hands the records straight to the grid, and
 * SelectedRow reads or moves the grid's focused row. IsModal switches between picker mode and view
 * mode by changing the buttons. In picker mode, OK needs a focused row: it then raises the OK
 * notification and closes the window.
 */
using BaseDict;
using BrokerDataClasses.Spr;
using System;
using System.Windows;

namespace Broker.SprDlg
{
    /// <summary>
    /// Логика взаимодействия для DlgPaymentCodes.xaml
    /// </summary>
    public partial class DlgPaymentCodes : BaseDictWindow
    {
        private bool fIsModal;

        public DlgPaymentCodes()
        {
            InitializeComponent();

            // Grouping is applied in both constructors after InitializeComponent, because the grid
            // and its column exist only once the XAML has been loaded.
            grid.GroupBy(clmPaymentGroupName, DevExpress.Data.ColumnSortOrder.Ascending);
        }

        public DlgPaymentCodes(BaseDictionary aDict)
            : base(aDict)
        {
            InitializeComponent();

            grid.GroupBy(clmPaymentGroupName, DevExpress.Data.ColumnSortOrder.Ascending);
        }

        public override System.ComponentModel.IBindingList DataSource
        {
            get
            {
                // The as cast returns null when the items source is not an IBindingList.
                return grid.ItemsSource as System.ComponentModel.IBindingList;
            }
            set
            {
                grid.ItemsSource = value;
            }
        }

        public override object SelectedRow
        {
            get
            {
                return grid.GetFocusedRow();
            }
            set
            {
                // A value that is not an sprPaymentCodesRec becomes null, which clears the focus.
                var rec = value as sprPaymentCodesRec;
                view.FocusedRow = (object)rec;
            }
        }

        public override bool IsModal
        {
            get
            {
                return fIsModal;
            }
            set
            {
                fIsModal = value;
                // Picker mode shows OK and labels cancel "Отмена". View mode hides OK and labels
                // cancel "Закрыть". Hidden keeps the button's layout space, unlike Collapsed.
                if (fIsModal)
                {
                    bOK.Visibility = Visibility.Visible;
                    bCancel.Content = "Отмена";
                }
                else
                {
                    bOK.Visibility = Visibility.Hidden;
                    bCancel.Content = "Закрыть";
                }
            }
        }

        private void view_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }
        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            // OK with no focused row only shows a warning and leaves the window open.
            if (grid.GetFocusedRow() == null)
            {
                MessageBox.Show("Выберите запись!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            // The OK notification fires before Close, while the grid still has the focused row
            // that SelectedRow returns.
            OnOkClicked(System.EventArgs.Empty);

            Close();
        }
    }
}
