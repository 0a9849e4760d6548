/*
 * A WPF editor for a list of DocG40 records, bound through the DataSource dependency property.
 * Assigning a G40 points the grid at its List, adds a blank record if the list is empty, and
 * focuses the last row. Buttons and menu items add, delete, clear, import and paste records. The
 * clipboard is the shared AppData.Buffer. Two menu items copy selected records to, or remove them
 * from, every goody of the parent TD. When the control unloads it calls DataSource.ClearEmpty, and
 * handlers below that use DataSource assume it has already been assigned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Broker;
using BrokerDataClasses;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Editors;
using BrokerDataClasses.Spr;
using DevExpress.Xpf.Grid;
using System.Windows.Input;
using BrokerDataClasses.Transit;
using System.Windows.Threading;

namespace Broker.Transit {
    public partial class eG40 {
        /// <summary>
        /// Each control instance has its own reference book, which supplies the items for
        /// BoxEdit_prevdoc.
        /// </summary>
        BrokerDataClasses.Spr.sprPrevDoc SprPrevDoc = new sprPrevDoc();

        public System.Windows.UIElement DefaultElement { get { return eCountryTO; } }

        public eG40() {
            InitializeComponent();
            BoxEdit_prevdoc.ItemsSource = SprPrevDoc.List;
            // An empty date in textBox2 is represented by DateTime.MinValue.
            textBox2.NullValue = DateTime.MinValue;
        }

        /// <summary>
        /// Registers DataSourceProperty once for the type, so every assignment of DataSource goes
        /// through DataSourceChanged.
        /// </summary>
        static eG40() {
            var propertyMetadata = new PropertyMetadata(DataSourceChanged);
            DataSourceProperty = DependencyProperty.Register("DataSource", typeof(BrokerDataClasses.Transit.G40), typeof(eG40), propertyMetadata);
        }

        public static readonly DependencyProperty DataSourceProperty;

        public BrokerDataClasses.Transit.G40 DataSource {
            get { return GetValue(DataSourceProperty) as BrokerDataClasses.Transit.G40; }
            set { SetValue(DataSourceProperty, value); }
        }

        /// <summary>
        /// A null value throws, and so does a value that is not a G40. For a valid source the grid
        /// is rebound. An empty list gets one new record, so there is always a row to edit. Focus
        /// then goes to the last row: with three records it is List[2], and with an empty list it
        /// is the record just added.
        /// </summary>
        private static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e) {
            if (e.NewValue == null)
                throw new Exception("eG40.DataSource не может быть null.");
            var eControl = (eG40)sender;
            if (e.NewValue is BrokerDataClasses.Transit.G40) {
                BrokerDataClasses.Transit.G40 dataSource = (BrokerDataClasses.Transit.G40)e.NewValue;
                eControl.grid.ItemsSource = dataSource.List;
                if (dataSource.List.Count == 0) {
                    // The new record's owner is the source's MainObject, cast to BrokerSaveObject.
                    BrokerDataClasses.Transit.DocG40 g40 = new BrokerDataClasses.Transit.DocG40((BrokerDataClasses.BrokerSaveObject)dataSource.MainObject);
                    dataSource.List.Add(g40);
                }
                eControl.view.FocusedRow = dataSource.List[dataSource.List.Count - 1];
            }
            else
                throw new Exception("eG40.DataSource не поддерживает тип данных \"" + e.NewValue.GetType().FullName + "\"");
        }

        /// <summary>
        /// The new record shares DataSource.MainObject as its owner. It is appended, focused in the
        /// grid, and keyboard focus moves to textBox10 so typing can start at once.
        /// </summary>
        private void bAdd_Click(object sender, RoutedEventArgs e) {
            BrokerDataClasses.Transit.DocG40 g40 = new BrokerDataClasses.Transit.DocG40(DataSource.MainObject);
            DataSource.List.Add(g40);
            view.FocusedRow = g40;
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), this.textBox10);
        }

        /// <summary>
        /// Deletes only the focused row, and only after a Yes answer. With no focused DocG40 row,
        /// the user is told to pick one.
        /// </summary>
        private void bDelete_Click(object sender, RoutedEventArgs e) {
            var g40 = grid.GetFocusedRow() as BrokerDataClasses.Transit.DocG40;
            if (g40 == null) {
                MessageBox.Show("Выберите запись для удаления!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            MessageBoxResult res = MessageBox.Show("Вы действительно хотите удалить выбранную запись?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (res == MessageBoxResult.Yes)
                DataSource.List.Remove(g40);
        }

        /// <summary>
        /// Tag must hold a LayerManager. The control's own Z-index tells it which layer to go back
        /// from.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e) {
            (Tag as LayerManager).BackLayer(Panel.GetZIndex(this));
        }

        /// <summary>
        /// On Enter, pushes the sender's edited value into its binding before focus moves on to the
        /// next element.
        /// </summary>
        private void ClassKeyUp(object sender, KeyEventArgs e) {
            if (e.Key == Key.Return && Keyboard.FocusedElement != null) {
                Utils.RefreshBinding(sender);
                ((UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }

        /// <summary>
        /// Enter in an empty textBox10 first closes the layer through button1_Click, then still
        /// commits the binding and moves focus. Handled stops further processing of the key.
        /// </summary>
        private void textBox10_KeyDown(object sender, KeyEventArgs e) {
            if (e.Key == Key.Return && Keyboard.FocusedElement != null) {
                if (string.IsNullOrEmpty(textBox10.Text))
                    button1_Click(null, null);
                Utils.RefreshBinding(sender);
                ((UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                e.Handled = true;
            }
        }

        private void grid_CustomColumnDisplayText(object sender, CustomColumnDisplayTextEventArgs e) {
        }

        private void expander1_Expanded(object sender, RoutedEventArgs e) {
        }

        /// <summary>
        /// Runs only with a focused row. The dictionary is fetched for the document date that
        /// GTDService derives from DataSource, and Exec is applied to that row. Focus then returns
        /// to eCountryTO.
        /// </summary>
        private void linkCustoms_Click(object sender, RoutedEventArgs e) {
            if (grid.View.FocusedRow != null) {
                DateTime date = BrokerDataClasses.Service.GTDService.GetDocumentDate(DataSource);
                BrokerDataClasses.AppData.Dictionarys.GetDictionary(14, 570, date).Exec(grid.View.FocusedRow, null);
                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), this.eCountryTO);
            }
        }

        /// <summary>
        /// Does nothing on an empty list. After a confirmed clear, one blank record is added and
        /// focused, which keeps the same at-least-one-row rule as DataSourceChanged.
        /// </summary>
        private void bDeleteAll_Click(object sender, RoutedEventArgs e) {
            if (DataSource.List.Count > 0) {
                MessageBoxResult res = MessageBox.Show("Вы действительно хотите удалить все записи?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (res == MessageBoxResult.Yes) {
                    DataSource.List.Clear();
                    DataSource.List.Add(new BrokerDataClasses.Transit.DocG40(DataSource.MainObject));
                    view.FocusedRow = DataSource.List[0];
                }
            }
        }

        /// <summary>
        /// Fills the unbound NumRow column with the 1-based row handle of the list item. Row handle
        /// 0 shows 1, so numbering follows the grid's current row order rather than the list order.
        /// </summary>
        private void grid_CustomUnboundColumnData(object sender, GridColumnDataEventArgs e) {
            if (e.Column.FieldName == "NumRow")
                if (e.IsGetData)
                    e.Value = grid.GetRowHandleByListIndex(e.ListSourceRowIndex) + 1;
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e) {
            DataSource.ClearEmpty();
        }

        /// <summary>
        /// Imported rows go straight into DataSource.List, with DataSource.MainObject as the owner.
        /// </summary>
        private void bImport_Click(object sender, RoutedEventArgs e) {
            ExcelImportDlg.ShowExcelImportDialog(DataSource.List, DataSource.MainObject, null, false);
        }

        private void menu_Loaded(object sender, RoutedEventArgs e) {
            // Checked each time the menu loads, so Paste is enabled exactly when something has
            // been copied.
            itemPaste.IsEnabled = BrokerDataClasses.AppData.Buffer != null;
        }

        private void itemCopy_Click(object sender, RoutedEventArgs e) {
            if (view.SelectedRows != null) {
                // Stores a list of the selected row objects themselves. Pasting then clones them
                // with Assign, so later edits to the pasted rows do not touch the originals.
                BrokerDataClasses.AppData.Buffer = view.SelectedRows.ToList();
            }
        }

        private void itemCopy_all_Click(object sender, RoutedEventArgs e) {
            // Returns when the owner's owner is not a TD, or when there are no selected rows and
            // the owner is not a TDGoody.
            if (view.SelectedRows == null && !(DataSource.MainObject is TDGoody) || !(DataSource.MainObject.MainObject is TD))
                return;

            var res = MessageBox.Show("Копировать выбранные документы  на все дополнительные наименования?", "Продолжить?", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (res != MessageBoxResult.Yes)
                return;

            var items = view.SelectedRows.ToList();

            (DataSource.MainObject.MainObject as TD).Goodys.ToList().ForEach(s => {
                // BeginLoad and EndLoad bracket each goody's additions. The finally block makes
                // EndLoad run even if an add throws.
                s.g40.BeginLoad();
                try {
                    foreach (var item in items.Where(obj => obj is BrokerDataClasses.Transit.DocG40)) {
                        var vvv = new BrokerDataClasses.Transit.DocG40(DataSource.MainObject);
                        vvv.Assign(item);
                        // A clone is added only when no record in that goody matches it on all
                        // eight fields. This skips duplicates, including in any goody that already
                        // holds the selected records.
                        if (!s.g40.List.Any(d2 => vvv.CodeCustom == d2.CodeCustom && vvv.DocDate == d2.DocDate && vvv.DocNumber == d2.DocNumber && vvv.GoodNumber == d2.GoodNumber && vvv.CountryCustom == d2.CountryCustom && vvv.DocCode == d2.DocCode
                                                            && vvv.DopSostav == d2.DopSostav && vvv.DocName == d2.DocName)) {
                            s.g40.List.Add(vvv);
                        }
                    }
                } finally {
                    s.g40.EndLoad();
                }
            });
        }

        /// <summary>
        /// Works only when the buffer is an IList&lt;object&gt;, and items that are not DocG40 are
        /// ignored. There is no duplicate check, so pasting twice adds each record twice.
        /// </summary>
        private void itemPaste_Click(object sender, RoutedEventArgs e) {
            IList<object> prov = BrokerDataClasses.AppData.Buffer as IList<object>;
            if (prov != null) {
                foreach (var item in prov) {
                    if (item is BrokerDataClasses.Transit.DocG40) {
                        var xx = new BrokerDataClasses.Transit.DocG40(DataSource.MainObject);
                        xx.Assign(item);
                        DataSource.List.Add(xx);
                    }
                }
            }
        }

        private void delItemsAlll_Click(object sender, RoutedEventArgs e) {
            // Same guard as itemCopy_all_Click.
            if (view.SelectedRows == null && !(DataSource.MainObject is TDGoody) || !(DataSource.MainObject.MainObject is TD))
                return;

            var res = MessageBox.Show("Удалить выбранные документы со всех дополнительных наименований?", "Продолжить?", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (res != MessageBoxResult.Yes)
                return;

            var items = view.SelectedRows.ToList();
            var goodies = new List<TDGoody>();
            // A null Goodys collection leaves the list empty, so nothing is removed.
            if ((DataSource.MainObject.MainObject as TD).Goodys != null)
                goodies.AddRange((DataSource.MainObject.MainObject as TD).Goodys);
            goodies.ForEach(s => {
                s.g40.BeginLoad();
                try {
                    foreach (var item in items.Where(obj => obj is BrokerDataClasses.Transit.DocG40)) {
                        var vvv = new BrokerDataClasses.Transit.DocG40(DataSource.MainObject);
                        vvv.Assign(item);
                        // Matches on the same eight fields as the copy. Only the first match is
                        // removed per selected record, so a goody holding two equal records keeps
                        // one.
                        BrokerDataClasses.Transit.DocG40 findVVV = s.g40.List.FirstOrDefault(d2 => vvv.CodeCustom == d2.CodeCustom && vvv.DocDate == d2.DocDate && vvv.DocNumber == d2.DocNumber && vvv.GoodNumber == d2.GoodNumber && vvv.CountryCustom == d2.CountryCustom && vvv.DocCode == d2.DocCode
                                                                                              && vvv.DopSostav == d2.DopSostav && vvv.DocName == d2.DocName);
                        if (findVVV != null) {
                            s.g40.List.Remove(findVVV);
                        }
                    }
                } finally {
                    s.g40.EndLoad();
                }
            });
        }
    }
}
