/*
 * Lets the user edit a G28 object: four text editors are bound two-way to its financial and bank
 * fields, and a DevExpress grid lists its ReExpFinDocument entries. Setting DataSource runs
 * DataSourceChanged, which checks the type, binds the editors, gives the grid at least one row and
 * focuses the first row. The add, delete and clear handlers change List and move the focus to its
 * first row; clearing leaves one new row built from MainObject. The back button needs a
 * LayerManager in Tag, and an unbound NumRow column numbers the rows.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using BrokerDataClasses;
using System.Windows.Data;
using DevExpress.Xpf.Grid;
using Sector.Core;
using DevExpress.Xpf.Editors;
using Broker;


namespace Broker.GTD
{
    /// <summary>
    /// Interaction logic for eG28.xaml
    /// </summary>
    public partial class eG28 : UserControl
    {


        /// <summary>
        /// Registered in the static constructor with DataSourceChanged as its callback, so
        /// assigning a new G28 rebinds the editors and the grid.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty;
        static eG28()
        {
            PropertyMetadata metadata = new PropertyMetadata(DataSourceChanged);
            DataSourceProperty = DependencyProperty.Register("DataSource", typeof(G28),
                typeof(eG28), metadata);
        }


        /// <summary>
        /// Источник данных
        /// </summary>
        public G28 DataSource
        {
            get
            {
                return (G28)this.GetValue(DataSourceProperty);
            }
            set
            {
                this.SetValue(DataSourceProperty, value);
            }
        }

        public eG28()
        {
            InitializeComponent();
            //Устанавливаем NUllValue для даты Нельзя сделать через XAMl!!!
            DevExpress.Xpf.Editors.Settings.DateEditSettings dEditSettings = new DevExpress.Xpf.Editors.Settings.DateEditSettings();
            dEditSettings.NullValue = DateTime.MinValue;
            // This column's date cells show DateTime.MinValue as an empty date.
            clmPresentingDate.EditSettings = dEditSettings; 
        }

        private static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null)
                throw new Exception("eG28.DataSource не может быть null.");

            var This = (eG28)sender;
            // A value that is not a G28 falls to the else branch, which throws with the runtime
            // type name in the message.
            if (e.NewValue is G28)
            {

                var itm = (G28)e.NewValue;

                // Использую обычный Binding, чтобы обновлять свойства в DataSource немедленно

                var bind = new Binding("AdditionalFinancialData");
                bind.Source = itm;
                bind.Mode = BindingMode.TwoWay;
                This.eAdditionalFinancialData.SetBinding(TextEdit.EditValueProperty, bind);

                bind = new Binding("INN");
                bind.Source = itm;
                bind.Mode = BindingMode.TwoWay;
                This.eINN.SetBinding(TextEdit.EditValueProperty, bind);

                bind = new Binding("OKPO");
                bind.Source = itm;
                bind.Mode = BindingMode.TwoWay;
                This.eOKPO.SetBinding(TextEdit.EditValueProperty, bind);

                bind = new Binding("BankName");
                bind.Source = itm;
                bind.Mode = BindingMode.TwoWay;
                This.eBankName.SetBinding(TextEdit.EditValueProperty, bind);

                // The grid shows the live List, and an empty list gets one blank entry so there is
                // always a row to edit.
                This.grid.ItemsSource = itm.List;
                if (itm.List.Count == 0)
                    itm.List.AddNew();

                // Unlike eG27, this focuses the first row, not the last.
                This.view.FocusedRow = itm.List[0];

            }
            else
                throw new Exception("eG28.DataSource не поддерживает тип данных \"" + e.NewValue.GetType().FullName + "\".");
        }

        private void bAdd_Click(object sender, RoutedEventArgs e)
        {
            // A new row here uses the parameterless constructor, whereas the clear-all handler
            // passes MainObject.
            var item = new ReExpFinDocument();
            this.DataSource.List.Add(item);
            this.view.FocusedRow = item;
        }

        private void bDelete_Click(object sender, RoutedEventArgs e)
        {
            //Удалить выделенную запись
            ReExpFinDocument item = grid.GetFocusedRow() as ReExpFinDocument;
            if (item == null)
            {
                MessageBox.Show("Выберите запись!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            MessageBoxResult res = MessageBox.Show("Вы действительно хотите удалить выбранную запись?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (res == MessageBoxResult.Yes)
            {
                this.DataSource.List.Remove(item);
                // After deletion, focus returns to the first remaining row. An emptied list stays
                // empty.
                if (this.DataSource.List.Count > 0)
                    this.view.FocusedRow = this.DataSource.List[0];
            }
        }

        /// <summary>
        /// The sender must be a DateEdit. When it loads, it gets the same MinValue null value as
        /// the column settings, so unset presenting dates show blank.
        /// </summary>
        private void ePresentingDate_Loaded(object sender, RoutedEventArgs e)
        {
            (sender as DateEdit).NullValue = DateTime.MinValue;

        }

        private void grid_CustomColumnDisplayText(object sender, CustomColumnDisplayTextEventArgs e)
        {
        }

        /// <summary>
        /// Hands this control's Z-index to the LayerManager in Tag, which the host must set.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            (this.Tag as LayerManager).BackLayer(Panel.GetZIndex(this));
        }

        private void bDeleteAll_Click(object sender, RoutedEventArgs e)
        {
            ReExpFinDocument item = grid.GetFocusedRow() as BrokerDataClasses.ReExpFinDocument;
            // Acts only when rows exist. After confirmation, the list is replaced by one new entry
            // built from MainObject, which must be a BrokerSaveObject, and that entry is focused.
            if (DataSource.List.Count > 0)
            {
                MessageBoxResult res = MessageBox.Show("Вы действительно хотите удалить все записи?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (res == MessageBoxResult.Yes)
                {
                    this.DataSource.List.Clear();
                    this.DataSource.List.Add(new ReExpFinDocument((BrokerSaveObject)this.DataSource.MainObject));
                    this.view.FocusedRow = this.DataSource.List[0];
                }
            }
        }

        private void grid_CustomUnboundColumnData(object sender, GridColumnDataEventArgs e)
        {
            if (e.Column.FieldName == "NumRow" && e.IsGetData)
            {
                // The displayed number is the row handle plus one, so numbering follows the grid's
                // sorted order: the first visible row shows 1.
                e.Value = grid.GetRowHandleByListIndex(e.ListSourceRowIndex) + 1;
            }
        }



       
    }
}
