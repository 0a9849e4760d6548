/*
 * Edits the list of KTSGBItem rows of a KTSGB object in a DevExpress grid and keeps its total
 * amount in step with the rows. Assigning the DataSource dependency property is the entry point.
 * Its change callback checks the value, hands the list to the grid and binds the total-amount
 * editor, the auto-calculation check box and the payment-code editor to the data. Every later
 * handler reads DataSource and the grid's focused row. Of the handlers that change rows, only
 * delete and delete-all call CalcTotalAmount.
 */
using BrokerDataClasses.KTS;
using System.Windows;
using System.Windows.Controls;
using System;
using System.Linq;
using System.Windows.Input;
using BrokerDataClasses;

namespace Broker.KTS
{
    /// <summary>
    /// Interaction logic for eGB.xaml
    /// </summary>
    public partial class eGB : UserControl
    {
        public static readonly DependencyProperty DataSourceProperty;

        static eGB()
        {
            PropertyMetadata metadata = new PropertyMetadata(DataSourceChanged);
            // The property's default value is null, so the callback runs only on a real change.
            // Clearing a value that was set throws, while a control that was never assigned stays
            // null without an error.
            DataSourceProperty = DependencyProperty.Register("DataSource", typeof(KTSGB), typeof(eGB), metadata);
        }

        public UIElement DefaultElement
        {
            get { return ePaymentCode; }
        }

        public eGB()
        {
            InitializeComponent();
        }

        public KTSGB DataSource
        {
            get { return (KTSGB)GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }

        private static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null)
                throw (new Exception("eGB.DataSource не может быть null."));

            eGB root = (eGB)sender;

            if (e.NewValue is KTSGB)
            {
                KTSGB data = (KTSGB)e.NewValue;
                root.grid.ItemsSource = data.List;
                if (data.List.Count > 0)
                {
                    // After loading, the last row gets focus: with 3 items, List[2] is focused. An
                    // empty list leaves no row focused.
                    root.view.FocusedRow = data.List[data.List.Count - 1];
                }

                System.Windows.Data.Binding binding;

                binding = new System.Windows.Data.Binding("TotalAmount");
                binding.Source = data;
                binding.Mode = System.Windows.Data.BindingMode.TwoWay;
                // Two-way, so typing in eTotalAmount writes TotalAmount on the KTSGB, and changes
                // raised by the data refresh the editor.
                root.eTotalAmount.SetBinding(CommonControl.NumericEdit.EditValueProperty, binding);

                binding = new System.Windows.Data.Binding("AutoCalcG47");
                binding.Source = data.MainObject;
                binding.Mode = System.Windows.Data.BindingMode.TwoWay;
                // The check box binds to the owning main object, not to the KTSGB, so it edits
                // AutoCalcG47 on that object.
                root.cbAuto.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, binding);

                // One-way: ePaymentCode is enabled only while HasData on the data is true.
                root.ePaymentCode.SetBinding(System.Windows.Controls.Primitives.TextBoxBase.IsEnabledProperty, new System.Windows.Data.Binding("HasData")
                {
                    Source = data,
                    Mode = System.Windows.Data.BindingMode.OneWay
                });
            }
            else
            {
                throw (new Exception("eGB.DataSource не поддерживает тип данных \"" + e.NewValue.GetType().FullName + "\""));
            }
        }

        private void ClassKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return && Keyboard.FocusedElement != null)
            {
                // RefreshBinding runs before focus moves away. The key is then marked handled so
                // no other Enter handler sees it.
                Utils.RefreshBinding(sender);
                ((UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                e.Handled = true;
            }
        }

        private void linkCodePayment_Click(object sender, RoutedEventArgs e)
        {
            if (view.FocusedRow != null)
            {
                // Dictionary 35 runs against the focused row, looked up for the document date that
                // GTDService reads from DataSource. Focus then goes back to the payment-code
                // editor in this control's focus scope.
                BrokerDataClasses.AppData.Dictionarys.GetDictionary(35, BrokerDataClasses.Service.GTDService.GetDocumentDate(DataSource)).Exec(view.FocusedRow, null);
                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), ePaymentCode);
            }
        }

        private void bAdd_Click(object sender, RoutedEventArgs e)
        {
            // The new row is tied to the same main object as the list. It is focused at once, but
            // the total is not recalculated here.
            KTSGBItem item = new KTSGBItem(DataSource.MainObject);
            DataSource.List.Add(item);
            view.FocusedRow = item;
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), ePaymentCode);
        }

        private void bDelete_Click(object sender, RoutedEventArgs e)
        {
            KTSGBItem item = grid.GetFocusedRow() as KTSGBItem;
            if (item == null)
            {
                MessageBox.Show("Выберите запись для удаления!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            else
            {
                MessageBoxResult dr = MessageBox.Show("Вы действительно хотите удалить выбранную запись?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (dr == MessageBoxResult.Yes)
                {
                    DataSource.List.Remove(item);
                    if (DataSource.List.Count > 0)
                    {
                        // Once a row is removed, focus moves to the row that is now last. The
                        // total is then recalculated from the remaining rows.
                        view.FocusedRow = DataSource.List[DataSource.List.Count - 1];
                    }
                    DataSource.CalcTotalAmount();
                }
            }
        }

        /// <summary>
        /// Tag must hold a LayerManager. The control passes its own Z-index so the manager can
        /// return from this layer.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            (Tag as LayerManager).BackLayer(Panel.GetZIndex(this));
        }

        private void bDeleteAll_Click(object sender, RoutedEventArgs e)
        {
            GBItem item = grid.GetFocusedRow() as GBItem;
            // The confirmation appears only when rows exist, so an empty list does nothing.
            if (DataSource.List.Count > 0)
            {
                MessageBoxResult dr = MessageBox.Show("Вы действительно хотите удалить все записи?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (dr == MessageBoxResult.Yes)
                {
                    DataSource.List.Clear();
                    DataSource.CalcTotalAmount();
                }
            }
        }

        private void grid_CustomUnboundColumnData(object sender, DevExpress.Xpf.Grid.GridColumnDataEventArgs e)
        {
            // Fills the unbound NumRow column with a 1-based number from the grid's row handle.
            // List index 4 shown as handle 0 displays 1, so numbering follows the grid's current
            // order and not the list order.
            if (e.Column.FieldName == "NumRow" && e.IsGetData)
                e.Value = grid.GetRowHandleByListIndex(e.ListSourceRowIndex) + 1;
        }

        private void link_Click(object sender, RoutedEventArgs e)
        {
            if (view.FocusedRow != null)
            {
                BrokerDataClasses.AppData.Dictionarys.GetDictionary(8, BrokerDataClasses.Service.GTDService.GetDocumentDate(DataSource)).Exec(view.FocusedRow, null);
            }
        }

        private void bFillGB_Click(object sender, RoutedEventArgs e)
        {
            // Filling applies only when the main object is a KTS2. Afterwards the first row is
            // focused if the grid source is a non-empty BindingList<KTSGBItem>.
            if (DataSource.MainObject is KTS2)
            {
                (DataSource.MainObject as KTS2).DoFillGB();

                try
                {
                    if (grid.ItemsSource != null && ((System.ComponentModel.BindingList<KTSGBItem>)grid.ItemsSource).Any())
                    {
                        view.FocusedRow = ((System.ComponentModel.BindingList<KTSGBItem>)grid.ItemsSource).FirstOrDefault();
                    }
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
