/*
 * Lets the user edit a G27 object: five editors are bound two-way to its fields, and a DevExpress
 * grid shows its LoadingPlaceOther collection. Setting DataSource runs DataSourceChanged, which
 * rebinds the editors to the new object, gives the grid at least one row and focuses the last row.
 * The button handlers add, delete or clear rows and then move the grid focus to a remaining row.
 * Enter-key handlers push the edited value to the source and move keyboard focus onward. The back
 * button needs a LayerManager in Tag, and the grid numbers its rows through an unbound NumRow
 * column.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BrokerDataClasses;
using System.Windows.Data;
using DevExpress.Xpf.Grid;
using Sector.Core;
using DevExpress.Xpf.Editors;
using Broker;


namespace Broker.GTD
{
    /// <summary>
    /// Interaction logic for eG27.xaml
    /// </summary>
    public partial class eG27 : UserControl
    {
       

        /// <summary>
        /// Registered in the static constructor with DataSourceChanged as its callback, so
        /// assigning a new G27 rebinds every editor and the grid.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty;

        public eG27()
        {
            InitializeComponent();
            // The date editor shows DateTime.MinValue as an empty date, so an unset certificate
            // date appears blank.
            eCertificateDate.NullValue = DateTime.MinValue;
        }

        static eG27()
        {
            PropertyMetadata metadata = new PropertyMetadata(DataSourceChanged);
            DataSourceProperty = DependencyProperty.Register("DataSource", typeof(G27),
                typeof(eG27), metadata);
        }


        /// <summary>
        /// Источник данных
        /// </summary>
        public G27 DataSource
        {
            get
            {
                return this.GetValue(DataSourceProperty) as G27;
            }
            set
            {
                this.SetValue(DataSourceProperty, value);
            }
        }

        /// <summary>
        /// Places this control's editors in the tab order right after the caller's index; for
        /// example, index 10 gives the information type code 11 and the add button 16. The grid
        /// gets no tab index here.
        /// </summary>
        public void SetNewTabIndex(int index)
        {
            eInformationTypeCode.TabIndex = index + 1;
            eLicence.TabIndex = index + 2;
            eSertificate.TabIndex = index + 3;
            eCertificateNumber.TabIndex = index + 4;
            eCertificateDate.TabIndex = index + 5;
            bAdd.TabIndex = index + 6;
        }

        private static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Null is rejected because the steps below read newValue.LoadingPlaceOther directly.
            if (e.NewValue == null)
                throw new Exception("eG27.DataSource не может быть null.");

            var This = (eG27)sender;
            var newValue = (G27)e.NewValue;

            // Использую обычный Binding, чтобы обновлять свойства в DataSource немедленно

            var bind = new Binding("InformationTypeCode");
            // Setting Source explicitly ties each editor to this G27 whatever the control's
            // DataContext is.
            bind.Source = newValue;
            bind.Mode = BindingMode.TwoWay;
            This.eInformationTypeCode.SetBinding(TextEdit.EditValueProperty, bind);

            bind = new Binding("CertificateNumber");
            bind.Source = newValue;
            bind.Mode = BindingMode.TwoWay;
            This.eCertificateNumber.SetBinding(TextEdit.EditValueProperty, bind);

            bind = new Binding("CertificateDate");
            bind.Source = newValue;
            bind.Mode = BindingMode.TwoWay;
            This.eCertificateDate.SetBinding(DateEdit.EditValueProperty, bind);

            bind = new Binding("Licence");
            bind.Source = newValue;
            bind.Mode = BindingMode.TwoWay;
            This.eLicence.SetBinding(CheckEdit.IsCheckedProperty, bind);

            bind = new Binding("Sertificate");
            bind.Source = newValue;
            bind.Mode = BindingMode.TwoWay;
            This.eSertificate.SetBinding(CheckEdit.IsCheckedProperty, bind);

            // The grid receives the live collection itself, so later Add, Remove and Clear calls
            // on it show up in the grid.
            This.grid.ItemsSource = newValue.LoadingPlaceOther;
            // An empty collection gets one blank row, so the user always has a row to type into.
            if (newValue.LoadingPlaceOther.Count == 0)
                newValue.LoadingPlaceOther.AddNew();

            // Focuses the last row; with three rows that is index 2.
            This.view.FocusedRow = newValue.LoadingPlaceOther[newValue.LoadingPlaceOther.Count - 1];
        }

        private void bAdd_Click(object sender, RoutedEventArgs e)
        {
            // AddNew returns the row it created, which is then focused, and keyboard focus moves
            // to the description editor within this control's focus scope.
            LoadingPlaceOther _item = this.DataSource.LoadingPlaceOther.AddNew();
            this.view.FocusedRow = _item;
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), eItemGoodsLoadingPlaceDesc);
        }

        private void bDelete_Click(object sender, RoutedEventArgs e)
        {
            // Удалить выделенную запись
            LoadingPlaceOther item = grid.GetFocusedRow() as BrokerDataClasses.LoadingPlaceOther;
            // GetFocusedRow yields null here when no row is focused or the row is not a
            // LoadingPlaceOther.
            if (item == null)
            {
                MessageBox.Show("Выберите запись для удаления!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            MessageBoxResult res = MessageBox.Show("Вы действительно хотите удалить выбранную запись?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (res == MessageBoxResult.Yes)
            {
                this.DataSource.LoadingPlaceOther.Remove(item);
                // Focus goes to the last remaining row. If the last row was deleted, the
                // collection stays empty, because no blank row is added here.
                if(this.DataSource.LoadingPlaceOther.Count >0)
                    this.view.FocusedRow = this.DataSource.LoadingPlaceOther [this.DataSource.LoadingPlaceOther.Count -1];
            }
        }

        /// <summary>
        /// Hands this control's Z-index to the LayerManager stored in Tag. The host must set Tag
        /// before this button is used.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            (this.Tag as LayerManager).BackLayer(Panel.GetZIndex(this));
        }

        private void grid_CustomColumnDisplayText(object sender, CustomColumnDisplayTextEventArgs e)
        {
        }

        /// <summary>
        /// On Enter, the sender's binding is refreshed first so its value reaches the source before
        /// focus moves on; marking the event handled stops further handling of that key.
        /// </summary>
        private void ClassKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return && Keyboard.FocusedElement != null)
            {
                Utils.RefreshBinding(sender);
                // Пропускаем фокус дальше
                ((UIElement)Keyboard.FocusedElement).MoveFocus(
                    new TraversalRequest(FocusNavigationDirection.Next));
                e.Handled = true;
            }
        }

        private void eItemGoodsLoadingPlaceDesc_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return && Keyboard.FocusedElement != null)
            {
                // Enter on an empty description runs the back action first. The binding refresh
                // and the focus move still follow.
                if (string.IsNullOrEmpty(eItemGoodsLoadingPlaceDesc.Text)) button1_Click(null, null);
                Utils.RefreshBinding(sender);
                // Пропускаем фокус дальше
                ((UIElement)Keyboard.FocusedElement).MoveFocus(
                    new TraversalRequest(FocusNavigationDirection.Next));
                e.Handled = true;
            }
        }

        private void eInformationTypeCode_KeyDown(object sender, KeyEventArgs e)
        {
        }

        private void bDeleteAll_Click(object sender, RoutedEventArgs e)
        {
            LoadingPlaceOther item = grid.GetFocusedRow() as BrokerDataClasses.LoadingPlaceOther ;
            // Nothing happens when there are no rows. Otherwise, after confirmation, the
            // collection is cleared and refilled with one new row built from MainObject, which
            // must be a BrokerSaveObject, so the grid keeps a single focused row.
            if (DataSource.LoadingPlaceOther.Count > 0)
            {
                MessageBoxResult res = MessageBox.Show("Вы действительно хотите удалить все записи?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (res == MessageBoxResult.Yes)
                {
                    this.DataSource.LoadingPlaceOther.Clear();
                    this.DataSource.LoadingPlaceOther.Add(new BrokerDataClasses.LoadingPlaceOther((BrokerSaveObject)this.DataSource.MainObject));
                    this.view.FocusedRow = this.DataSource.LoadingPlaceOther[0];
                }
            }
        }

        private void grid_CustomUnboundColumnData(object sender, GridColumnDataEventArgs e)
        {
            if (e.Column.FieldName == "NumRow" && e.IsGetData)
            {
                // The number comes from the row handle plus one, so it follows the grid's display
                // order rather than the list order: the row shown first has handle 0 and displays
                // 1.
                e.Value = grid.GetRowHandleByListIndex(e.ListSourceRowIndex) + 1;
            }
        }
    
    }

}
