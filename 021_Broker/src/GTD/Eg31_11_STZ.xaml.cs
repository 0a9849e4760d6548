/*
 * Edits a grid of GoodsSTZTypeRec rows held in a GoodsSTZType that arrives through the DataSource
 * dependency property. Assigning DataSource rejects null, adds a blank row when the list is empty
 * and binds the grid to that list. Toolbar buttons then add a row, delete the selected rows,
 * delete all rows or import rows from Excel. The description editor's character casing follows the
 * shared print setting: the handler is attached in the constructor and detached on unload. Closing
 * hands control back to the LayerManager stored in Tag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using BrokerDataClasses;
using DevExpress.Xpf.Grid;

namespace Broker.GTD
{
    /// <summary>
    /// Eg31_11_STZ
    /// </summary>
    public partial class Eg31_11_STZ : UserControl
    {
        public static readonly DependencyProperty DataSourceProperty;

        static Eg31_11_STZ()
        {
            PropertyMetadata metadata = new PropertyMetadata(DataSourceChanged);
            // Registering DataSourceChanged as the callback sends each change of the value through
            // null validation and grid binding.
            DataSourceProperty = DependencyProperty.Register("DataSource", typeof(GoodsSTZType), typeof(Eg31_11_STZ), metadata);
        }

        public Eg31_11_STZ()
        {
            InitializeComponent();
            AppData.Properties.PrintProperty.PropertyChanged += PrintProperty_PropertyChanged;
            // Casing is applied once here because the handler only reacts to later changes of
            // AllowLowerCase.
            SetCharacterCasing();
        }

        public GoodsSTZType DataSource
        {
            get { return GetValue(DataSourceProperty) as GoodsSTZType; }
            set { SetValue(DataSourceProperty, value); }
        }

        private void PrintProperty_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "AllowLowerCase")
            {
                SetCharacterCasing();
            }
        }

        private void SetCharacterCasing()
        {
            CharacterCasing casing = AppData.Properties.PrintProperty.GetCharacterCasing();
            eDescription.CharacterCasing = casing;
        }

        private static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Null is rejected with an exception, so the rest of the control can rely on
            // DataSource being set.
            if (e.NewValue == null)
            {
                throw new Exception("eGoodsSTZ.DataSource не может быть null.");
            }
            Eg31_11_STZ control = (Eg31_11_STZ)sender;
            GoodsSTZType source = e.NewValue as GoodsSTZType;
            if (source != null)
            {
                // An empty list gets one blank row before binding, so the grid opens with at least
                // one editable record.
                if (source.List.Count == 0)
                {
                    control.Add();
                }
                control.grid.ItemsSource = source.List;
            }
        }

        private void bClose_Click(object sender, RoutedEventArgs e)
        {
            (Tag as LayerManager).BackLayer(Panel.GetZIndex(this));
        }

        private void Add()
        {
            GoodsSTZTypeRec rec = new GoodsSTZTypeRec(DataSource.MainObject);
            DataSource.List.Add(rec);
            try
            {
                // Any exception while focusing the row is ignored, and the new record stays in the
                // list either way.
                view.FocusedRow = rec;
            }
            catch (Exception)
            {
            }
        }

        private void Remove()
        {
            IEnumerable<GoodsSTZTypeRec> selected = view.SelectedRows.Cast<GoodsSTZTypeRec>();
            // The sequence is reused when it is already a list and copied otherwise, so the
            // removals below do not walk the grid's selection while the list changes.
            IList<GoodsSTZTypeRec> rows = selected as IList<GoodsSTZTypeRec> ?? selected.ToList();
            if (rows.Any())
            {
                foreach (GoodsSTZTypeRec rec in rows)
                {
                    DataSource.List.Remove(rec);
                }
            }
        }

        private void bAdd_Click(object sender, RoutedEventArgs e)
        {
            Add();
        }

        private void bDelete_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show("Вы действительно хотите удалить выбранную запись?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                Remove();
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // This pairs with the subscription in the constructor, so the shared settings object
            // stops calling into this control after unload.
            AppData.Properties.PrintProperty.PropertyChanged -= PrintProperty_PropertyChanged;
            DataSource.ClearEmpty();
        }

        private void grid_CustomUnboundColumnData(object sender, GridColumnDataEventArgs e)
        {
            if (e.Column.FieldName == "NumRow" && e.IsGetData)
            {
                // Rows are numbered by grid row handle plus one rather than by list position. For
                // example, a record at list index 4 that the grid shows at handle 0 reads 1.
                e.Value = grid.GetRowHandleByListIndex(e.ListSourceRowIndex) + 1;
            }
        }

        private void bImport_Click(object sender, RoutedEventArgs e)
        {
            // Unless the owner is a GTDGoody inside a GTD, the dialog imports straight into the
            // list, with its last flag false.
            if (!(DataSource.MainObject is GTDGoody) || !(DataSource.MainObject.MainObject is BrokerDataClasses.GTD))
            {
                ExcelImportDlg.ShowExcelImportDialog(DataSource.List, DataSource, null, false);
                return;
            }
            // For GTD goods, rows are collected in a separate list, so existing rows change only
            // after the dialog returns true.
            BindingList<GoodsSTZTypeRec> imported = new BindingList<GoodsSTZTypeRec>();
            bool? result = ExcelImportDlg.ShowExcelImportDialog(imported, DataSource, null, true);
            if (result == true)
            {
                try
                {
                    DataSource.IsLoaded = false;
                    // The list is either cleared completely or stripped of rows whose description
                    // is null or empty, and the imported rows are then appended.
                    if (ExcelImportDlg.IsClear)
                    {
                        DataSource.List.Clear();
                    }
                    else
                    {
                        DataSource.List.Where(s => string.IsNullOrEmpty(s.GoodDecscription)).ToList()
                            .ForEach(s => DataSource.List.Remove(s));
                    }
                    foreach (GoodsSTZTypeRec rec in imported)
                    {
                        DataSource.List.Add(rec);
                    }
                }
                finally
                {
                    // In finally, IsLoaded is restored and ReCalcStringValue runs once after all
                    // the changes, even if adding a row throws.
                    DataSource.IsLoaded = true;
                    DataSource.ReCalcStringValue();
                }
            }
        }

        private void bDelete_all_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show("Вы действительно хотите удалить все записи?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                // Unlike assigning DataSource, clearing the list here does not add a blank row
                // back.
                DataSource.List.Clear();
            }
        }
    }
}
