/*
 * Edits an OperatingEquipment object. A GoodsSign checkbox switches editing of its
 * EquipmentDescriptionList on and off, and that list is shown in a DevExpress grid with add,
 * delete and delete-all buttons. Assigning DataSource runs the static DataSourceChanged callback,
 * which sets the checkbox without firing its handlers, binds the grid, adds a blank row when
 * GoodsSign is set and the list is empty, and focuses the last row. Return moves focus forward,
 * and F2 or a double-click opens the EdIzm dictionary for the focused row's Quantity.
 * DataSource.ClearEmpty is called when the control unloads.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Xpf.Grid;
using BrokerDataClasses.TDTransport;
using Sector.Core;
using BrokerDataClasses.Service;
using static BrokerDataClasses.AppData;
using System.Windows.Controls.Primitives;
using DevExpress.Xpf.Editors;
using BrokerDataClasses;

namespace Broker.TransportDecl
{
    /// <summary>
    /// Interaction logic for eOperatingEquipment.xaml
    /// </summary>
    public partial class eOperatingEquipment : UserControl
    {
        /// <summary>
        /// Registered in the static constructor with DataSourceChanged as its change callback, so
        /// every new value passes through that method.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty;
        /// <summary>
        /// Holds the instance whose DataSource changed last; it is static, so all instances share
        /// it.
        /// </summary>
        private static eOperatingEquipment fThis;
        static eOperatingEquipment()
        {
            PropertyMetadata metadata = new PropertyMetadata(
                new PropertyChangedCallback(DataSourceChanged));
            DataSourceProperty = DependencyProperty.Register("DataSource",
                typeof(OperatingEquipment), typeof(eOperatingEquipment), metadata);
        }
        public eOperatingEquipment()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Setting this to a different object runs DataSourceChanged; null and any type other than
        /// OperatingEquipment make that callback throw.
        /// </summary>
        public OperatingEquipment DataSource
        {
            get
            {
                return (OperatingEquipment)GetValue(DataSourceProperty);
            }
            set
            {
                this.SetValue(DataSourceProperty, value);
            }
        }
        private static void DataSourceChanged(DependencyObject sender,
           DependencyPropertyChangedEventArgs e)
        {
            fThis = (eOperatingEquipment)sender;
            // Null is rejected, so the handlers below can use DataSource without a null check once
            // it has been set.
            if (e.NewValue == null)
                throw new Exception("eRoute.DataSource не может быть null.");
            if (e.NewValue is OperatingEquipment)
            {
                OperatingEquipment classObj =
                    (OperatingEquipment)e.NewValue;

                // The handlers are detached while IsChecked is copied from the data, so loading an
                // object never fires them. Otherwise loading false would ask to clear the list,
                // and loading true would add a row and move focus.
                fThis.chkGoodsSign.Checked -= fThis.chkGoodsSign_Checked;
                fThis.chkGoodsSign.Unchecked -= fThis.chkGoodsSign_Unchecked;
                fThis.chkGoodsSign.IsChecked = classObj.GoodsSign;
                fThis.chkGoodsSign.Checked += fThis.chkGoodsSign_Checked;
                fThis.chkGoodsSign.Unchecked += fThis.chkGoodsSign_Unchecked;

                // The grid shows the data object's own list instance, and the add and remove
                // handlers below edit that same list.
                fThis.grid.ItemsSource = classObj.EquipmentDescriptionList;

                // For example, with GoodsSign true and no rows, one blank EquipmentDescription
                // built from MainObject is added, so Count becomes 1 and row index 0 receives
                // focus below.
                if (classObj.GoodsSign && classObj.EquipmentDescriptionList.Count == 0)
                {
                    EquipmentDescription ed = new EquipmentDescription(classObj.MainObject);
                    classObj.EquipmentDescriptionList.Add(ed);
                }
                // Skipped when the list is empty, because Count - 1 would then be -1.
                if (classObj.EquipmentDescriptionList.Count > 0)
                    fThis.viewDestination.FocusedRow =
                        classObj.EquipmentDescriptionList[classObj.EquipmentDescriptionList.Count - 1];

                // RefreshEnabled reads the checkbox and not the data, so it must run after
                // IsChecked has been set above.
                fThis.RefreshEnabled();
            }
            else
                throw new Exception(
                    "eOperatingEquipment.DataSource не поддерживает тип объекта \"" +
                    e.NewValue.GetType().FullName + "\"");
        }

        /// <summary>
        /// Tag must hold a LayerManager, otherwise the cast yields null and the call throws.
        /// BackLayer receives this control's Z-index.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            (Tag as LayerManager).BackLayer(Canvas.GetZIndex(this));
            (Tag as LayerManager).LastLayerTypeName = "";
        }

        private void bAdd_Click(object sender, RoutedEventArgs e)
        {
            // The new row is focused and keyboard focus goes to eEquipmentName, so the user can
            // type its name at once.
            EquipmentDescription newEquipmentDescription = new EquipmentDescription(DataSource.MainObject);
            DataSource.EquipmentDescriptionList.Add(newEquipmentDescription);
            viewDestination.FocusedRow = newEquipmentDescription;
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), eEquipmentName);
        }

        private void bDelete_Click(object sender, RoutedEventArgs e)
        {
            // No row is focused when the grid is empty, so a message is shown and nothing is
            // removed.
            EquipmentDescription row = grid.GetFocusedRow() as EquipmentDescription;
            if (row == null)
            {
                MessageBox.Show("Выберите запись для удаления!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            MessageBoxResult result = MessageBox.Show("Вы действительно хотите удалить выбранную запись?",
                 "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                DataSource.EquipmentDescriptionList.Remove(row);
                // After a removal, focus moves to the last remaining row rather than to a
                // neighbour of the deleted one.
                if (DataSource.EquipmentDescriptionList.Count > 0)
                    viewDestination.FocusedRow = DataSource.EquipmentDescriptionList[DataSource.EquipmentDescriptionList.Count - 1];
            }
        }
        private void bDeleteAll_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing on an empty list. After confirmation the list is left with exactly one
            // blank row at index 0, not empty.
            if (DataSource.EquipmentDescriptionList.Count > 0)
            {
                MessageBoxResult result = MessageBox.Show("Вы действительно хотите удалить все записи?",
                     "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (result == MessageBoxResult.Yes)
                {
                    DataSource.EquipmentDescriptionList.Clear();
                    DataSource.EquipmentDescriptionList.Add(new EquipmentDescription(DataSource.MainObject));
                    viewDestination.FocusedRow = DataSource.EquipmentDescriptionList[0];
                }
            }
        }
        /// <summary>
        /// Return acts like Tab. Marking the event handled stops the editor from processing the key
        /// itself.
        /// </summary>
        private void ClassKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                ((UIElement)sender).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                e.Handled = true;
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Runs on unload, so DataSource must have been assigned before the control is
            // unloaded.
            DataSource.ClearEmpty();
        }

        private void linkCodeEdIzm_Click(object sender, RoutedEventArgs e)
        {
            EquipmentDescription ed = grid.GetFocusedRow() as EquipmentDescription;
            if (ed == null)
                return;
            // The dictionary is chosen for the document's date, and the focused row's Quantity is
            // passed to it. Focus then returns to eNameEdIzm.
            DateTime dtOnDate = GTDService.GetDocumentDate(DataSource);
            Dictionarys.GetDictionary(Dictionary.EdIzm, dtOnDate).Exec(ed.Quantity, null);
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), eNameEdIzm);

            }

        private void eQuantityGoods_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return && Keyboard.FocusedElement != null)
            {                
                // The binding of the editor is refreshed first, so the typed value reaches the
                // data before focus leaves the editor.
                Utils.RefreshBinding(sender);
                (Keyboard.FocusedElement as UIElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                e.Handled = true;
            }
            if (e.Key == Key.F2)
            {
                // F2 opens the unit dictionary only from the two unit editors. Both the F2 key and
                // a double-click call the link handler with null arguments, which that handler
                // does not read.
                if (sender == eCodeEdIzm || sender == eNameEdIzm)
                    linkCodeEdIzm_Click(null, null);
            }
        }

        private void Spr_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            linkCodeEdIzm_Click(null, null);
        }

        private void chkGoodsSign_Checked(object sender, RoutedEventArgs e)
        {
            // Stores the flag and enables editing, then makes sure at least one row exists, so the
            // Count - 1 index below is never negative.
            DataSource.GoodsSign = chkGoodsSign.IsChecked == true;
            RefreshEnabled();

            if (DataSource.EquipmentDescriptionList.Count == 0)
            {
                EquipmentDescription ed = new EquipmentDescription(DataSource.MainObject);
                DataSource.EquipmentDescriptionList.Add(ed);
            }
            viewDestination.FocusedRow = DataSource.EquipmentDescriptionList[DataSource.EquipmentDescriptionList.Count - 1];
            eEquipmentName.Focus();
        }

        /// <summary>
        /// The panel and the grid both follow the checkbox state, not DataSource.GoodsSign
        /// directly.
        /// </summary>
        private void RefreshEnabled()
        {
            editPanel.IsEnabled = chkGoodsSign.IsChecked == true;
            grid.IsEnabled = chkGoodsSign.IsChecked == true;
        }

        private void chkGoodsSign_Unchecked(object sender, RoutedEventArgs e)
        {
            // The flag is stored before the prompt whatever the answer; only the clearing of the
            // list depends on Yes. Editing is disabled in both cases.
            DataSource.GoodsSign = chkGoodsSign.IsChecked == true;
            if (chkGoodsSign.IsChecked == false)
            {
                if (MessageBox.Show("Таблица с наименованием запасных частей будет очищена. Продолжить?",
                    "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    DataSource.EquipmentDescriptionList.Clear();
                RefreshEnabled();
            }
        }
    }
}
