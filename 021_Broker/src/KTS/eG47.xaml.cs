/*
 * Edits a KTSG47 list of payment rows in a DevExpress grid with detail editors, shown as a layer
 * run by the LayerManager stored in Tag. Assigning DataSource fires DataSourceChanged, which binds
 * the auto-recalc checkbox, the total amount and the grid's items to the new source. Every later
 * handler works on DataSource.List and the grid's focused row. Lookup buttons open date-specific
 * dictionaries and move focus on a successful pick. Other buttons add, delete and reorder rows,
 * open a row's payment documents as another layer, or append rows produced by the penalty dialog.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using DevExpress.Xpf.Grid;
using BrokerDataClasses.KTS;
using static BrokerDataClasses.AppData;
using Sector.Core;
using System.Linq;
using BrokerDataClasses;
using Broker.GTD;

namespace Broker.KTS
{
	/// <summary>
	/// Interaction logic for eG47.xaml
	/// </summary>
    public partial class eG47 : UserControl
    {
        public static readonly DependencyProperty DataSourceProperty;
        static eG47()
        {
            // The change callback does all the binding work, so setting DataSource is the only way
            // the control gets wired to data.
            PropertyMetadata md = new PropertyMetadata(new PropertyChangedCallback(DataSourceChanged));
            eG47.DataSourceProperty = DependencyProperty.Register("DataSource", typeof(KTSG47), typeof(eG47), md);
        }

        /// <summary>
        /// Static, so it holds whichever instance last received a DataSource; DataSourceChanged
        /// binds through it right after setting it.
        /// </summary>
        private static eG47 control;

        public KTSG47 DataSource
        {
            get
            {
                return GetValue(eG47.DataSourceProperty) as KTSG47;
            }
            set
            {
                SetValue(eG47.DataSourceProperty, value);
            }
        }

        private static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // A null DataSource raises an exception, so the property can be replaced but never
            // cleared.
            if (e.NewValue == null) throw new Exception("eG2i.DataSource не может быть null.");

            control = (eG47)sender;

            if (e.NewValue is KTSG47)
            {
                KTSG47 ds = (KTSG47)e.NewValue;

                Binding b;

                b = new Binding("AutoCalcG47");
                // The checkbox binds to the object two MainObject levels up, not to the G47 source
                // itself, and TwoWay mode writes toggles back there.
                b.Source = ds.MainObject.MainObject;
                b.Mode = BindingMode.TwoWay;
                control.chkAutoRecalc.SetBinding(DevExpress.Xpf.Editors.CheckEdit.IsCheckedProperty, b);

                b = new Binding("TotalAmount");
                b.Source = ds;
                b.Mode = BindingMode.TwoWay;
                // TwoWay, so a total typed into the editor is stored on the data source.
                control.eTotalAmount.SetBinding(CommonControl.NumericEdit.EditValueProperty, b);

                // The grid shows the same List object that the add, delete and move handlers edit.
                control.grid.ItemsSource = ds.List;
            }
        }

        public eG47()
        {
            InitializeComponent();
            // A cleared rate-use date editor reports DateTime.MinValue instead of null.
            eRateUseDate.NullValue = DateTime.MinValue;
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            (Tag as LayerManager).BackLayer(Panel.GetZIndex(this));
        }

        /// <summary>
        /// нажатие Enter в поле обновляет привязку и переводит фокус на следующий элемент
        /// </summary>
        private void ClassKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return && System.Windows.Input.Keyboard.FocusedElement != null)
            {
                // Utils.RefreshBinding runs on the sender before focus moves, so the Enter key
                // handles the typed value before the next field gets focus.
                Utils.RefreshBinding(sender);

                ((System.Windows.UIElement)System.Windows.Input.Keyboard.FocusedElement).MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Next));
            }
        }

        private void grid_CustomUnboundColumnData(object sender, GridColumnDataEventArgs e)
        {
            // The unbound column value is read from List by ListSourceRowIndex, so it depends on
            // grid source rows lining up with List positions.
            e.Value = ((G47)DataSource).List[e.ListSourceRowIndex];
        }

        private void buttonEdit2_DefaultButtonClick(object sender, RoutedEventArgs e)
        {
            // Each lookup handler returns without a focused row, because that row is what the
            // dictionary's Exec receives.
            if (grid.GetFocusedRow() == null) return;

            // This lookup is dated by the KTS2 DTNumber date, while the others use
            // GTDService.GetDocumentDate.
            var date = (DataSource.MainObject.MainObject as KTS2).DTNumber.Date;

            var dict = Dictionarys.GetDictionary(2, date);

            dict.Exec(grid.GetFocusedRow());
        }

        private void ePaymentModeCode_DefaultButtonClick(object sender, RoutedEventArgs e)
        {
            if (grid.GetFocusedRow() == null) return;

            var dict = Dictionarys.GetDictionary(35, BrokerDataClasses.Service.GTDService.GetDocumentDate(DataSource));

            // Focus moves on only when Exec returns true; a cancelled pick leaves focus in place.
            if (dict.Exec(grid.GetFocusedRow()))
            {
                eTaxBase1.Focus();
            }
        }

        private void eCurrency_DefaultButtonClick(object sender, RoutedEventArgs e)
        {
            if (grid.GetFocusedRow() == null) return;

            var dict = Dictionarys.GetDictionary(12, BrokerDataClasses.Service.GTDService.GetDocumentDate(DataSource));

            if (dict.Exec(grid.GetFocusedRow()))
            {
                eCount.Focus();
            }
        }

        private void bAdd_Click(object sender, RoutedEventArgs e)
        {
            // The new row is built with DataSource.MainObject as its owner, then focused so the
            // payment mode editor edits it.
            KTSG47Item item = new KTSG47Item(DataSource.MainObject);

            DataSource.List.Add(item);

            view.FocusedRow = item;

            ePaymentModeCode.Focus();
        }

        private void bDelete_Click(object sender, RoutedEventArgs e)
        {
            if (grid.GetFocusedRow() == null) return;

            // Deletion needs a Yes answer.
            if (global::DevExpress.Xpf.Core.DXMessageBox.Show("Вы уверенны что хотите удалить запись?", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                DataSource.List.Remove((KTSG47Item)grid.GetFocusedRow());
                // After removal the first remaining row gets focus; an empty list leaves the focus
                // unset.
                if (DataSource.List.Count > 0) view.FocusedRow = DataSource.List[0];
            }
        }

        private void ePaymentCode_DefaultButtonClick(object sender, RoutedEventArgs e)
        {
            if (grid.GetFocusedRow() == null) return;

            var dict = Dictionarys.GetDictionary(42, BrokerDataClasses.Service.GTDService.GetDocumentDate(DataSource));

            if (dict.Exec(grid.GetFocusedRow()))
            {
                eCountDay.Focus();
            }
        }

        private void eUnits_DefaultButtonClick(object sender, RoutedEventArgs e)
        {
            if (grid.GetFocusedRow() == null) return;

            var dict = Dictionarys.GetDictionary(2, BrokerDataClasses.Service.GTDService.GetDocumentDate(DataSource));

            if (dict.Exec(grid.GetFocusedRow()))
            {
                eRateTotal2.Focus();
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            bAdd.Focus();
        }

        private void bUp_Click(object sender, RoutedEventArgs e)
        {
            KTSG47Item item = grid.GetFocusedRow() as KTSG47Item;
            if (item == null) return;

            int index = DataSource.List.IndexOf(item);
            if (index > 0)
            {
                // Swaps the row with the one above. For [A, B, C] with B focused at index 1, the
                // list becomes [B, A, C] and B stays focused at index 0.
                DataSource.List[index] = DataSource.List[index - 1];
                DataSource.List[index - 1] = item;
                // Clearing FocusedRow first makes the grid apply the focus again, even though the
                // same item object stays focused.
                view.FocusedRow = null;
                view.FocusedRow = DataSource.List[index - 1];
            }
        }

        private void bDown_Click(object sender, RoutedEventArgs e)
        {
            KTSG47Item item = grid.GetFocusedRow() as KTSG47Item;
            if (item == null) return;

            int index = DataSource.List.IndexOf(item);
            // The last row cannot move down. An index of -1 is ruled out because the item was just
            // taken from the grid.
            if (index < DataSource.List.Count - 1)
            {
                DataSource.List[index] = DataSource.List[index + 1];
                DataSource.List[index + 1] = item;
                view.FocusedRow = null;
                view.FocusedRow = DataSource.List[index + 1];
            }
        }

        private void linkPaymentDocument_Click(object sender, RoutedEventArgs e)
        {
            KTSG47Item item = grid.GetFocusedRow() as KTSG47Item;
            if(item == null) return;

            // A payment-document layer opens only when the manager is not going back and the
            // active layer is not already a payment document, so the same editor is not stacked
            // twice.
            if ((Tag as LayerManager).DoBack == false && (Tag as LayerManager).ActiveLayer.GetType() != typeof(ePaymentDocument))
            {
                ePaymentDocument pd = new ePaymentDocument();
                pd.Gtd_prop = (DataSource.MainObject.MainObject as KTS2).DT;
                Binding b = new Binding("PaymentDocuments");
                b.Source = item;
                b.Mode = BindingMode.OneWay;
                // OneWay binding hands the row's PaymentDocuments collection to the new layer as
                // its DataSource.
                pd.SetBinding(Broker.KTS.ePaymentDocument.DataSourceProperty, b);

                (Tag as LayerManager).AddLayer(80, (int)Canvas.GetTop(this) + 130, pd, ePaymentDocument);

                // Puts keyboard focus on the document-number field inside the new layer's focus
                // scope.
                System.Windows.Input.FocusManager.SetFocusedElement(System.Windows.Input.FocusManager.GetFocusScope(pd), pd.ePrDocumentNumber);
            }
        }

        private void btPeni_click(object sender, RoutedEventArgs e)
        {
            // A blank row is created before the dialog opens. It is added only if the dialog
            // confirms but produces no G47Items.
            KTSG47Item item1 = new KTSG47Item(DataSource.MainObject);

            var lm = Tag as LayerManager;
            if (lm != null)
            {
                var parentWindow = lm.Owner;

                var ktsObj = DataSource.MainObject.MainObject as KTS2;
                if (ktsObj != null)
                {
                    PeniCount itemf = new PeniCount(item1, ktsObj.DateCalculate);
                    itemf.Owner = parentWindow;

                    // A cancelled or closed dialog adds nothing.
                    bool? res = itemf.ShowDialog();
                    if (res.HasValue && res.Value == true)
                    {
                        if (itemf.G47Items.Count > 0)
                        {
                            foreach (var Item in itemf.G47Items)
                            {
                                DataSource.List.Add(Item);
                            }
                            // When the dialog produced rows, all of them are appended in order and
                            // the last one gets focus.
                            this.view.FocusedRow = itemf.G47Items.LastOrDefault();
                            ePaymentCode.Focus();
                            return;
                        }
                        DataSource.List.Add(item1);
                        this.view.FocusedRow = item1;
                        ePaymentModeCode.Focus();
                        return;
                    }
                    return;
                }
                // Reached when the object two MainObject levels up is not a KTS2, because the
                // dialog needs its DateCalculate.
                throw new Exception("Ошибка создлания окна расчета пени: KTS2 is null");
            }

            // Reached when Tag holds no LayerManager, because the dialog's owner window comes from
            // it.
            throw new Exception("Ошибка создлания окна расчета пени: LayerManager is null");

        }
    }
}
