/*
 * Edits three collections of a G30 object, each in its own DevExpress grid: List holds
 * ESADoutGoodsLocation rows (grid/view), while TransportIdentifier and AutoTransportIdentifier
 * hold NumTC rows (grid1/view1 and grid2/view2). Assigning DataSource binds all three grids and
 * makes sure each collection has at least one row, which gets focus. The add, delete and
 * delete-all handlers keep that at-least-one-row rule. When the control unloads, rows whose
 * IsEmpty returns true are stripped from all three collections. The Enter key moves focus forward,
 * and Tag must hold the LayerManager that closes this layer.
 */
using BrokerDataClasses;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Sector.Core;
using static BrokerDataClasses.AppData;
using System.Linq;
using DevExpress.Xpf.Editors.Settings;

namespace Broker.GTD
{
    /// <summary>
    /// Логика взаимодействия для eG30.xaml
    /// </summary>
    public partial class eG30 : UserControl
    {
        public eG30()
        {
            InitializeComponent();
            // The column's date editor treats DateTime.MinValue as its null value, so a cell
            // holding the minimum date is shown and edited as an empty date instead of as year 1.
            var a = new DateEditSettings();
            a.NullValue = DateTime.MinValue;
            clmCertificateDate.EditSettings = a;
        }

        /// <summary>
        /// Runs once, before any instance exists, so DataSourceProperty is already registered when
        /// XAML or code sets DataSource; DataSourceChanged is attached as the change callback.
        /// </summary>
        static eG30()
        {
            
            var a = new PropertyMetadata(DataSourceChanged);
            
            eG30.DataSourceProperty = DependencyProperty.Register(
                "DataSource", typeof(G30), 
                typeof(eG30), a);
        }

        public static readonly DependencyProperty DataSourceProperty;

        /// <summary>
        /// The setter goes through SetValue, so DataSourceChanged runs only when the stored value
        /// actually changes; assigning the same G30 instance again does not rebind or re-add rows.
        /// </summary>
        public G30 DataSource
        {
            get
            {
                return GetValue(eG30.DataSourceProperty) as G30;
            }
            set
            {
                SetValue(eG30.DataSourceProperty, value);
            }
        }

        /// <summary>
        /// Binds the three grids to the new document and gives each a focused row, adding a blank
        /// row to a collection that is empty.
        /// </summary>
        private static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Clearing DataSource is not supported: a null value throws instead of unbinding the
            // grids.
            if (e.NewValue == null)
                throw new Exception("eG30.DataSource не может быть null.");
            eG30 ctrl = (eG30)sender;
            if (e.NewValue is G30)
            {
                G30 doc = (G30)e.NewValue;
                ctrl.grid.ItemsSource = doc.List;
                // AddNew runs before FocusedRow is set so that index 0 exists; on an empty List,
                // List[0] would otherwise be out of range.
                if (doc.List.Count == 0) doc.List.AddNew();
                ctrl.view.FocusedRow = doc.List[0];
                ctrl.grid1.ItemsSource = doc.TransportIdentifier;
                if (doc.TransportIdentifier.Count > 0) ctrl.view1.FocusedRow = doc.TransportIdentifier[0]; else
                {
                    // Blank identifier rows created here and in the delete paths are built with
                    // the document's MainObject.
                    var newTC = new NumTC(doc.MainObject);
                    doc.TransportIdentifier.Add(newTC);
                    ctrl.view1.FocusedRow = doc.TransportIdentifier[0];
                }
                ctrl.grid2.ItemsSource = doc.AutoTransportIdentifier;
                if (doc.AutoTransportIdentifier.Count > 0) ctrl.view2.FocusedRow = doc.AutoTransportIdentifier[0]; else
                {
                    var newNum = new NumTC(doc.MainObject);
                    doc.AutoTransportIdentifier.Add(newNum);
                    ctrl.view2.FocusedRow = doc.AutoTransportIdentifier[0];
                }

            }
            else
                throw new Exception("eG30.DataSource не поддерживает тип данных \"" + e.NewValue.GetType().FullName + "\"");
        }

        /// <summary>
        /// Closes this layer by handing the control's own Z-index to the LayerManager kept in Tag;
        /// the sender and event arguments are not read, so the KeyUp handlers call it with nulls.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            (Tag as LayerManager).BackLayer(Panel.GetZIndex(this));
        }

        /// <summary>
        /// Appends a new goods-location row, focuses it in the grid, and then puts keyboard focus
        /// on ePrDocumentName inside this control's focus scope so typing can start at once.
        /// </summary>
        private void bAdd_Click(object sender, RoutedEventArgs e)
        {
            var x = new ESADoutGoodsLocation();
            DataSource.List.Add(x);
            view.FocusedRow = x;
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), ePrDocumentName);
            
        }

        /// <summary>
        /// Deletes the focused goods-location row after a Yes confirmation. Focus then goes to the
        /// first row. If the list becomes empty, a blank row is added, so the grid never shows zero
        /// rows. For example, deleting the only row leaves a count of 0, AddNew raises it to 1, and
        /// that row gets focus.
        /// </summary>
        private void bDelete_Click(object sender, RoutedEventArgs e)
        {
            var doc = grid.GetFocusedRow() as ESADoutGoodsLocation;
            if (doc == null)
            {
                MessageBox.Show("Выберите запись!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            MessageBoxResult r = MessageBox.Show("Вы действительно хотите удалить выбранную запись?", 
                "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
            
            if (r == MessageBoxResult.Yes)
            {

                this.DataSource.List.Remove(doc);
                if (this.DataSource.List.Count > 0)
                {
                    view.FocusedRow = this.DataSource.List[0];
                }
                if (this.DataSource.List.Count == 0)
                {
                    this.DataSource.List.AddNew();
                    view.FocusedRow = this.DataSource.List[0];
                }
                
            }
            
        }

        /// <summary>
        /// Asks for confirmation only when rows exist. After the Clear, AddNew leaves exactly one
        /// blank row, which is focused.
        /// </summary>
        private void bDeleteAll_Click(object sender, RoutedEventArgs e)
        {
            if (this.DataSource.List.Count() != 0)
            {
                MessageBoxResult r = MessageBox.Show("Вы действительно хотите удалить все записи?",
                    "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);

                if (r == MessageBoxResult.Yes)
                {

                    this.DataSource.List.Clear();
                    this.DataSource.List.AddNew();
                    view.FocusedRow = this.DataSource.List[0];

                }
            }
        }

        /// <summary>
        /// Adds a NumTC row through its parameterless constructor, unlike the delete paths, which
        /// pass MainObject. Keyboard focus then moves to eNumber.
        /// </summary>
        private void bAdd1_Click(object sender, RoutedEventArgs e)
        {
            var x = new NumTC();
            DataSource.TransportIdentifier.Add(x);
            view1.FocusedRow = x;
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), eNumber);
        }

        /// <summary>
        /// Same flow as bDelete_Click, applied to TransportIdentifier: the collection is refilled
        /// with a NumTC bound to MainObject when it empties.
        /// </summary>
        private void bDelete1_Click(object sender, RoutedEventArgs e)
        {
            var doc = grid1.GetFocusedRow() as NumTC;
            if (doc == null)
            {
                MessageBox.Show("Выберите запись!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            MessageBoxResult r = MessageBox.Show("Вы действительно хотите удалить выбранную запись?",
                "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);

            if (r == MessageBoxResult.Yes)
            {

                this.DataSource.TransportIdentifier.Remove(doc);
                if (this.DataSource.TransportIdentifier.Count > 0)
                {
                    view1.FocusedRow = this.DataSource.TransportIdentifier[0];
                }
                if (this.DataSource.TransportIdentifier.Count == 0)
                {
                    this.DataSource.TransportIdentifier.Add(new NumTC(this.DataSource.MainObject));
                    view1.FocusedRow = this.DataSource.TransportIdentifier[0];
                }

            }
        }

        /// <summary>
        /// Replaces every transport identifier with a single blank NumTC after confirmation, and
        /// focuses that row.
        /// </summary>
        private void bDeleteAll1_Click(object sender, RoutedEventArgs e)
        {
            if (this.DataSource.TransportIdentifier.Count() != 0)
            {
                MessageBoxResult r = MessageBox.Show("Вы действительно хотите удалить все записи?",
                    "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);

                if (r == MessageBoxResult.Yes)
                {

                    this.DataSource.TransportIdentifier.Clear();
                    this.DataSource.TransportIdentifier.Add(new NumTC(this.DataSource.MainObject));
                    view1.FocusedRow = this.DataSource.TransportIdentifier[0];

                }
            }
        }

        /// <summary>
        /// Mirrors bAdd1_Click for AutoTransportIdentifier, with focus going to eNumberAuto.
        /// </summary>
        private void bAdd2_Click(object sender, RoutedEventArgs e)
        {
            var x = new NumTC();
            DataSource.AutoTransportIdentifier.Add(x);
            view2.FocusedRow = x;
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), eNumberAuto);
        }

        /// <summary>
        /// Same flow as bDelete1_Click, applied to AutoTransportIdentifier.
        /// </summary>
        private void bDelete2_Click(object sender, RoutedEventArgs e)
        {
            var doc = grid2.GetFocusedRow() as NumTC;
            if (doc == null)
            {
                MessageBox.Show("Выберите запись!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            MessageBoxResult r = MessageBox.Show("Вы действительно хотите удалить выбранную запись?",
                "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);

            if (r == MessageBoxResult.Yes)
            {

                this.DataSource.AutoTransportIdentifier.Remove(doc);
                if (this.DataSource.AutoTransportIdentifier.Count > 0)
                {
                    view2.FocusedRow = this.DataSource.AutoTransportIdentifier[0];
                }
                if (this.DataSource.AutoTransportIdentifier.Count == 0)
                {
                    this.DataSource.AutoTransportIdentifier.Add(new NumTC(this.DataSource.MainObject));
                    view2.FocusedRow = this.DataSource.AutoTransportIdentifier[0];
                }

            }
        }

        /// <summary>
        /// Same flow as bDeleteAll1_Click, applied to AutoTransportIdentifier.
        /// </summary>
        private void bDeleteAll2_Click(object sender, RoutedEventArgs e)
        {
            if (this.DataSource.AutoTransportIdentifier.Count() != 0)
            {
                MessageBoxResult r = MessageBox.Show("Вы действительно хотите удалить все записи?",
                    "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);

                if (r == MessageBoxResult.Yes)
                {

                    this.DataSource.AutoTransportIdentifier.Clear();
                    this.DataSource.AutoTransportIdentifier.Add(new NumTC(this.DataSource.MainObject));
                    view2.FocusedRow = this.DataSource.AutoTransportIdentifier[0];

                }
            }
        }

        private void grid_CustomColumnDisplayText(object sender, DevExpress.Xpf.Grid.CustomColumnDisplayTextEventArgs e)
        {
        }

        /// <summary>
        /// Gives the date editor the same DateTime.MinValue null value as the column settings set
        /// in the constructor, so both treat the minimum date as empty.
        /// </summary>
        private void eCertificateDate_Loaded(object sender, RoutedEventArgs e)
        {
            ((DevExpress.Xpf.Editors.DateEdit)sender).NullValue = DateTime.MinValue;
        }

        /// <summary>
        /// Turns Enter into forward focus navigation. Setting Handled stops the Return key from
        /// reaching other handlers. The cast assumes the focused element is a UIElement.
        /// </summary>
        private void ClassKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return && Keyboard.FocusedElement != null)
            {
                ((UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));

                e.Handled = true;
            }
        }

        /// <summary>
        /// Removes rows that report IsEmpty, walking each collection from the end. Walking forward
        /// would skip rows: with two empty rows, removing index 0 shifts the second row to index 0
        /// while the loop moves on to index 1. Unlike the delete handlers, this pass can leave a
        /// collection empty.
        /// </summary>
        private void UserControl_UnLoaded(object sender, RoutedEventArgs e)
        {
            for (int i = DataSource.List.Count - 1; i >= 0; i--)
            {
                if (DataSource.List[i].IsEmpty())
                {
                    DataSource.List.Remove(DataSource.List[i]);
                }
            }
            for (int i = DataSource.TransportIdentifier.Count - 1; i >= 0; i--)
            {
                if (DataSource.TransportIdentifier[i].IsEmpty())
                {
                    DataSource.TransportIdentifier.Remove(DataSource.TransportIdentifier[i]);
                }
            }
            for (int i = DataSource.AutoTransportIdentifier.Count - 1; i >= 0; i--)
            {
                if (DataSource.AutoTransportIdentifier[i].IsEmpty())
                {
                    DataSource.AutoTransportIdentifier.Remove(DataSource.AutoTransportIdentifier[i]);
                }
            }
        }

        /// <summary>
        /// On Enter, an empty eDocumentNumber is taken to mean the focused row is unwanted. That
        /// row is removed, focus goes to the last remaining row, and the layer is closed.
        /// </summary>
        private void eCancel_KeyUp(object sender, KeyEventArgs e)
        {
            if((e.Key == Key.Return) && (Keyboard.FocusedElement != null))
            {
                if (String.IsNullOrEmpty(eDocumentNumber.Text))
                {
                    DataSource.List.Remove((grid.GetFocusedRow() as ESADoutGoodsLocation));
                    if (this.DataSource.List.Count > 0)
                    {
                        // The last row is focused here, whereas bDelete_Click focuses the first.
                        view.FocusedRow = this.DataSource.List[this.DataSource.List.Count - 1];
                    }
                    Button_Click(null, null);
                }
                // Runs on every Enter, whether or not a row was removed, before focus moves on.
                Utils.RefreshBinding(sender);
                ((UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));

                e.Handled = true;
            }
        }

        /// <summary>
        /// Same Enter handling as eCancel_KeyUp, driven by eNumber and TransportIdentifier.
        /// </summary>
        private void eCancel1_KeyUp(object sender, KeyEventArgs e)
        {
            if ((e.Key == Key.Return) && (Keyboard.FocusedElement != null))
            {
                if (String.IsNullOrEmpty(eNumber.Text))
                {
                    DataSource.TransportIdentifier.Remove((grid1.GetFocusedRow() as NumTC));
                    if (this.DataSource.TransportIdentifier.Count > 0)
                    {
                        view1.FocusedRow = this.DataSource.TransportIdentifier[this.DataSource.TransportIdentifier.Count - 1];
                    }
                    Button_Click(null, null);
                }
                Utils.RefreshBinding(sender);
                ((UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));

                e.Handled = true;
            }
        }

        /// <summary>
        /// Same Enter handling as eCancel_KeyUp, driven by eNumberAuto and AutoTransportIdentifier.
        /// </summary>
        private void eCancel2_KeyUp(object sender, KeyEventArgs e)
        {
            if ((e.Key == Key.Return) && (Keyboard.FocusedElement != null))
            {
                if (String.IsNullOrEmpty(eNumberAuto.Text))
                {
                    DataSource.AutoTransportIdentifier.Remove((grid2.GetFocusedRow() as NumTC));
                    if (this.DataSource.AutoTransportIdentifier.Count > 0)
                    {
                        view2.FocusedRow = this.DataSource.AutoTransportIdentifier[this.DataSource.AutoTransportIdentifier.Count - 1];
                    }
                    Button_Click(null, null);
                }
                Utils.RefreshBinding(sender);
                ((UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));

                e.Handled = true;
            }
        }

        #region Нумерация строк

        /// <summary>
        /// Fills the unbound NumRow column with a 1-based row number. The source list index is
        /// mapped to its grid row handle, and data-row handles count from 0 in display order, so
        /// the numbers follow the current sort. A row at list index 3 that is shown first gets
        /// handle 0 and is numbered 1.
        /// </summary>
        private void grid_CustomUnboundColumnData(object sender, DevExpress.Xpf.Grid.GridColumnDataEventArgs e)
        {
            if (e.Column.FieldName == "NumRow" && e.IsGetData)
            {
                e.Value = grid.GetRowHandleByListIndex(e.ListSourceRowIndex) + 1;
            }
        }

        /// <summary>
        /// Same numbering for grid1.
        /// </summary>
        private void grid1_CustomUnboundColumnData(object sender, DevExpress.Xpf.Grid.GridColumnDataEventArgs e)
        {
            if (e.Column.FieldName == "NumRow" && e.IsGetData)
            {
                e.Value = grid1.GetRowHandleByListIndex(e.ListSourceRowIndex) + 1;
            }
        }

        /// <summary>
        /// Same numbering for grid2.
        /// </summary>
        private void grid2_CustomUnboundColumnData(object sender, DevExpress.Xpf.Grid.GridColumnDataEventArgs e)
        {
            if (e.Column.FieldName == "NumRow" && e.IsGetData)
            {
                e.Value = grid2.GetRowHandleByListIndex(e.ListSourceRowIndex) + 1;
            }
        }
        #endregion

        #region Import эксель
        /// <summary>
        /// Opens the Excel import dialog targeting the TransportIdentifier collection, with the
        /// document's MainObject passed along.
        /// </summary>
        private void bImport2_Click(object sender, RoutedEventArgs e)
        {
            ExcelImportDlg.ShowExcelImportDialog<NumTC>(DataSource.TransportIdentifier, DataSource.MainObject, null, false);
        }

        /// <summary>
        /// Same import dialog, targeting AutoTransportIdentifier.
        /// </summary>
        private void bImport3_Click(object sender, RoutedEventArgs e)
        {
            ExcelImportDlg.ShowExcelImportDialog<NumTC>(DataSource.AutoTransportIdentifier, DataSource.MainObject, null, false);
        }

        /// <summary>
        /// Same import dialog, typed for ESADoutGoodsLocation and targeting List.
        /// </summary>
        private void bImport1_Click(object sender, RoutedEventArgs e)
        {
            ExcelImportDlg.ShowExcelImportDialog<ESADoutGoodsLocation>(DataSource.List, DataSource.MainObject, null, false);
        }
        #endregion

        /// <summary>
        /// Opens dictionary 47 for the focused goods-location row, which is passed both as the
        /// creation argument and as the Exec target. Keyboard focus then returns to the add button.
        /// </summary>
        private void linkDocNum_Click(object sender, RoutedEventArgs e)
        {
            object x = grid.GetFocusedRow();
            Dictionarys.GetDictionary(47, new object[]{x}).Exec(x, null);
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), bAdd);
        }

    }
}
