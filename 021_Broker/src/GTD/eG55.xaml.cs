/*
 * Hosts a DevExpress grid editor for the G55 list. Assigning DataSource binds the grid to its
 * List, makes sure there is at least one row and focuses the last one. Buttons add, copy, delete
 * or clear rows and then keep focus on a valid row; clearing everything re-seeds a single blank
 * record. F2 on certain editors, and the hyperlinks, open lookup dictionaries dated with the
 * document date from GTDService, which write into the focused row or its nested country objects.
 * Closing hands the control's z-index back to the LayerManager kept in Tag.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BrokerDataClasses;
using DevExpress.Xpf.Core;
using System.Windows.Input;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using Sector.Core;
using static BrokerDataClasses.AppData;
using BrokerDataClasses.Spr;
using BrokerDataClasses.Service;
using System.Xml.Linq;

namespace Broker.GTD
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    public partial class eG55 : UserControl
    {
        /// <summary>
        /// Registered in the static constructor with DataSourceChanged as its change callback, so
        /// every set goes through that validation and grid setup.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty;

        static eG55()
        {
            PropertyMetadata meta = new PropertyMetadata(new PropertyChangedCallback(DataSourceChanged));
            DataSourceProperty = DependencyProperty.Register("DataSource", typeof(G55), typeof(eG55), meta);
        }

        /// <summary>
        /// Runs whenever DataSource changes. Null or any non-G55 value throws; otherwise the grid
        /// is rebound to the List. An empty List gets one item via AddNew so there is always a row
        /// to focus: Count 0 becomes 1 and index 0 is focused.
        /// </summary>
        private static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null)
            {
                throw new System.Exception("G55.DataSource не может быть null.");
            }
            
            eG55 ctrl = (eG55)sender;

            if (e.NewValue is G55)
            {
                G55 ds = (G55)e.NewValue;
                ctrl.grid.ItemsSource = ds.List;
                if (ds.List.Count == 0)
                {
                    ds.List.AddNew();
                }
                // Focuses the last row; after the AddNew above Count is at least 1, so the index
                // is never negative.
                ctrl.view.FocusedRow = ds.List[ds.List.Count - 1];
            }
            else
            {
                throw new System.Exception("eG44_.DataSource не поддерживает тип данных \"" + e.NewValue.GetType().FullName + "\"");
            }
        }

        public G55 DataSource
        {
            get
            {
                return GetValue(DataSourceProperty) as G55;
            }
            set
            {
                SetValue(DataSourceProperty, value);
            }
        }

        public eG55(){
            InitializeComponent();
        }

        /// <summary>
        /// Sets the value through SetValue so the change callback runs; passing null or a non-G55
        /// object throws from that callback.
        /// </summary>
        public eG55(object dataSource)
        {
            InitializeComponent();
            SetValue(DataSourceProperty, dataSource);
        }

        /// <summary>
        /// Closing returns this control's layer by passing its z-index to the LayerManager stored
        /// in Tag, so Tag must hold one.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            (Tag as LayerManager).BackLayer(Panel.GetZIndex(this));
        }

        /// <summary>
        /// Return moves keyboard focus to the next element. F2 opens the lookup belonging to the
        /// editor that raised the event, reusing the hyperlink handlers with null arguments. Other
        /// keys and other senders do nothing.
        /// </summary>
        private void ClassKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                (Keyboard.FocusedElement as UIElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
            else
                if (e.Key == Key.F2)
                {
                    if (sender == eReloadingCustomsOfficeCode || sender == eReloadingCustomsOfficeName)
                    {
                        Hyperlink_Click(null, null);
                    }
                    else
                        if (sender == eReloadCountryCode || sender == eReloadCountryName)
                        {
                            Hyperlink_Click_2(null, null);
                        }
                        else
                            if (sender == eTransportMeansNationalityCode)
                            {
                                Hyperlink_Click_1(null, null);
                            }
                    
                    
                }
        }

        /// <summary>
        /// Element that receives focus after a row is added or copied.
        /// </summary>
        public UIElement DefaultElement
        {
            get
            {
                return this.eReloadingCustomsOfficeCode;
            }
        }

        /// <summary>
        /// Opens dictionary 14/570 for the document date and lets it fill the focused row; focus
        /// returns to the office code editor even when no row is focused.
        /// </summary>
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            if (view.FocusedRow != null)
            {
                var date = GTDService.GetDocumentDate(DataSource);
                AppData.Dictionarys.GetDictionary(14, 570, date).Exec(view.FocusedRow, null);
            }
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), eReloadingCustomsOfficeCode);
        }

        private void Hyperlink_Click_1(object sender, RoutedEventArgs e)
        {
            if (view.FocusedRow != null)
            {
                var date = GTDService.GetDocumentDate(DataSource);
                // Unlike the office lookup, the country dictionary writes into the country of the
                // focused row's reloading transport means rather than into the row itself.
                AppData.Dictionarys.GetDictionary(1, date).Exec((view.FocusedRow as G55_Data).ReloadingTransportMeans.Country, null);
            }
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), eTransportMeansNationalityCode);
        }

        private void Hyperlink_Click_2(object sender, RoutedEventArgs e)
        {
            if (view.FocusedRow != null)
            {
                var date = GTDService.GetDocumentDate(DataSource);
                AppData.Dictionarys.GetDictionary(1, date).Exec((view.FocusedRow as G55_Data).ReloadCountry, null);
            }
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), eReloadCountryName);
        }
        
        /// <summary>
        /// The new record takes the DataSource's MainObject as owner, is appended and focused, and
        /// input focus moves to DefaultElement so entry can start at once.
        /// </summary>
        private void bAdd_Click(object sender, RoutedEventArgs e)
        {
            G55_Data record = new G55_Data((DataSource.MainObject as BrokerSaveObject));
            DataSource.List.Add(record);
            view.FocusedRow = record;
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), DefaultElement);
        }

        private void bDelete_Click(object sender, RoutedEventArgs e)
        {
            // Uses the grid's focused row; with none selected the user is warned and nothing is
            // removed.
            G55_Data record = grid.GetFocusedRow() as G55_Data;
            if (record == null)
            {
                MessageBox.Show("Выберите запись для удаления!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            
            MessageBoxResult result = MessageBox.Show("Вы действительно хотите удалить выбранную запись?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                DataSource.List.Remove(record);
                // After removal focus goes to the last remaining row; if the list is now empty
                // nothing is refocused.
                if (DataSource.List.Count > 0)
                {
                    view.FocusedRow = DataSource.List[DataSource.List.Count - 1];
                }
            }
        }

        private void bCopy21_Click(object sender, RoutedEventArgs e)
        {
            G55_Data record = new G55_Data((DataSource.MainObject as BrokerSaveObject));
            DataSource.List.Add(record);
            // The copy takes its values from view.FocusedRow before focus is moved to the copy on
            // the next line.
            record.Assign(view.FocusedRow);
            view.FocusedRow = record;
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), DefaultElement);
        }

        private void bDeleteAll_Click(object sender, RoutedEventArgs e)
        {
            G55_Data record = grid.GetFocusedRow() as G55_Data;
            // Asks only when there are rows. After confirmation the list is cleared and one blank
            // record is added and focused, so the grid is never left empty.
            if (DataSource.List.Count > 0)
            {
                MessageBoxResult result = MessageBox.Show("Вы действительно хотите удалить все записи?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (result == MessageBoxResult.Yes)
                {
                    DataSource.List.Clear();
                    DataSource.List.Add(new G55_Data((BrokerSaveObject)DataSource.MainObject));
                    view.FocusedRow = DataSource.List[0];
                }
            }
        }

        /// <summary>
        /// Fills the unbound NumRow column with a 1-based row number taken from the row handle; for
        /// example, handle 0 shows 1. Only reads are served, and edits are ignored.
        /// </summary>
        private void grid_CustomUnboundColumnData(object sender, GridColumnDataEventArgs e)
        {
            if (e.Column.FieldName == "NumRow")
            {
                if (e.IsGetData)
                {
                    e.Value = ((GridControl)sender).GetRowHandleByListIndex(e.ListSourceRowIndex) + 1;
                }
            }
        }
    }
}
