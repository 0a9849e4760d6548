/*
 * Edits a list of packing records in a grid that is shown as a layer over the parent form. The
 * form hands over the list through the DataSource dependency property. Its change callback
 * connects the grid to the list and makes sure there is one row to type into. Keyboard handlers
 * move focus field by field, and a dictionary picker fills the packing kind of the focused row.
 * Closing the layer or unloading the control drops rows that are still empty.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using BrokerDataClasses;
using BrokerDataClasses.Service;
using DevExpress.Xpf.Grid;
using PackingInformation = BrokerDataClasses.PackingInformation;

namespace Broker.Transit {
    public partial class GoodsPackInfo:UserControl {
        /// <summary>
        /// Holds the BindingList that the grid edits. It is registered in the static constructor
        /// with DataSourceChanged as its change callback.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty;
        public GoodsPackInfo() {
            InitializeComponent();
            }

        static GoodsPackInfo() {
            PropertyMetadata xMetadata = new PropertyMetadata(DataSourceChanged);
            DataSourceProperty = DependencyProperty.Register("DataSource",typeof(BindingList<PackingInformation>),typeof(GoodsPackInfo),xMetadata);
            }

        public BindingList<PackingInformation> DataSource {
            get { return GetValue(DataSourceProperty) as BindingList<PackingInformation>; }
            set { SetValue(DataSourceProperty,value); }
            }

        /// <summary>
        /// Runs on every assignment of DataSource, including one made through a binding. It rejects
        /// null and any type other than BindingList&lt;PackingInformation&gt; by throwing. It then
        /// sets the list as the grid's items source. An empty list gets one blank record, which
        /// becomes the focused row, so the user always has a row to type into.
        /// </summary>
        private static void DataSourceChanged(DependencyObject sender,DependencyPropertyChangedEventArgs e) {
            if(e.NewValue==null) {
                throw new Exception("GoodsPackInfo.DataSource не может быть null.");
            }
            GoodsPackInfo xObject = (GoodsPackInfo)sender;
            if(e.NewValue is BindingList<PackingInformation>) {
                var xData = (BindingList<PackingInformation>)e.NewValue;
                xObject.grid.ItemsSource = xData;
                if(xData.Count==0) {
                    var xPackingInformation = new PackingInformation();
                    xData.Add(xPackingInformation);
                    xObject.grid.View.FocusedRow=xPackingInformation;
                }
            }
            else {
                throw new Exception("eGoodsPacking.DataSource не поддерживает тип данных \"" + e.NewValue.GetType().FullName + "\"");
            }
        }

        /// <summary>
        /// F2 in the packing-kind editor opens the packing-kind picker. Shift+Enter first refreshes
        /// the sender's binding so the typed value reaches the record, then moves focus back. Plain
        /// Enter in an empty packing-kind editor closes the layer; in any other field it refreshes
        /// the binding and moves focus forward.
        /// </summary>
        private void ClassKeyUp(object sender,System.Windows.Input.KeyEventArgs e) {
            if(e.Key == System.Windows.Input.Key.F2 && ReferenceEquals(sender, ePackingView)) {
                linkPackingView_Click(null,null);
                }
            else {
                if(e.Key == System.Windows.Input.Key.Return && System.Windows.Input.Keyboard.FocusedElement != null) {
                    if(System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.RightShift) ||
                              System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftShift)) {
                        Utils.RefreshBinding(sender);
                        (System.Windows.Input.Keyboard.FocusedElement as UIElement).MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Previous));
                        e.Handled = true;
                    }
                    else {
                        var xPackingInformation = grid.View.FocusedRow as PackingInformation;
                        if(ReferenceEquals(sender, ePackingView) && string.IsNullOrEmpty(ePackingView.Text)) {
                            button1_Click(null, null);
                        }
                        else {
                            Utils.RefreshBinding(sender);
                            (System.Windows.Input.Keyboard.FocusedElement as UIElement).MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Next));
                            e.Handled = true;
                        }
                    }
                }
            }
            }

        /// <summary>
        /// Closes the layer. A focused row that is still empty is removed first, so closing right
        /// after adding a row leaves no blank record behind. Tag must hold the LayerManager, or the
        /// cast yields null and the call throws.
        /// </summary>
        private void button1_Click(object sender,RoutedEventArgs e) {
            var xPackingInformation = grid.View.FocusedRow as PackingInformation;
            if(xPackingInformation != null && xPackingInformation.IsEmpty) {
                DataSource.Remove(xPackingInformation);
                }
            (Tag as LayerManager).BackLayer(Panel.GetZIndex(this));
            }

        /// <summary>
        /// Nothing happens without a focused row. The picker is loaded for a date: it defaults to
        /// now, but if the parent Canvas also holds an eGoodsPacking, that form's document date is
        /// used instead. The chosen entry is written into the focused row, and focus then returns
        /// to the packing-kind editor.
        /// </summary>
        private void linkPackingView_Click(object sender,RoutedEventArgs e) {

            if(grid.View.FocusedRow!=null) {

                DateTime xDate = DateTime.Now;
                Canvas xCanvas = Parent as Canvas;
                if(xCanvas!=null) {
                    eGoodsPacking xPage = xCanvas.Children.OfType<eGoodsPacking>().FirstOrDefault() as eGoodsPacking;
                    if(xPage!=null) {
                        xDate = GTDService.GetDocumentDate(xPage.DataSource);
                        }
                    }

                BrokerDataClasses.AppData.Dictionarys.GetDictionary(BrokerDataClasses.Directories.dPackingViews, xDate).Exec(grid.View.FocusedRow, null);
                ePackingView.Focus();
                }
            }

        private void Spr_MouseDoubleClick(object sender,System.Windows.Input.MouseButtonEventArgs e) {
            linkPackingView_Click(null,null);
            }

        /// <summary>
        /// Appends a blank record and focuses it. The packing-kind editor then becomes the focused
        /// element of this control's focus scope, so typing can begin at once.
        /// </summary>
        private void bAdd_Click(object sender,RoutedEventArgs e) {
            var xPackingInformation = new PackingInformation();
            DataSource.Add(xPackingInformation);
            view.FocusedRow=xPackingInformation;
            System.Windows.Input.FocusManager.SetFocusedElement(
              System.Windows.Input.FocusManager.GetFocusScope(this),ePackingView);
            }

        /// <summary>
        /// Asks for confirmation before removing the focused row. Removing the last row puts a
        /// blank one back in its place, so the grid is never left with no rows.
        /// </summary>
        private void bDelete_Click(object sender,RoutedEventArgs e) {
            var xPackingInformation = grid.GetFocusedRow() as PackingInformation;
            if(xPackingInformation == null) {
                System.Windows.MessageBox.Show("Выберите запись для удаления!","Внимание!",MessageBoxButton.OK,MessageBoxImage.Asterisk);
                return;
            }
            var xRes = System.Windows.MessageBox.Show("Вы действительно хотите удалить выбранную запись?","Внимание!",MessageBoxButton.YesNo,MessageBoxImage.Question);
            if(xRes == MessageBoxResult.Yes) {
                DataSource.Remove(xPackingInformation);
                if(DataSource.Count == 0) {
                    DataSource.Add(new PackingInformation());
                    view.FocusedRow=DataSource[0];
                    }
                }
            }

        /// <summary>
        /// Does nothing on an empty list. After confirmation the list is cleared and refilled with
        /// a single blank, focused record, the same state a new empty DataSource gets.
        /// </summary>
        private void bDeleteAll_Click(object sender,RoutedEventArgs e) {
            var xPackingInformation = grid.GetFocusedRow() as PackingInformation;
            if(DataSource.Count>0) {
            var xRes = System.Windows.MessageBox.Show("Вы действительно хотите удалить все записи?","Внимание!",MessageBoxButton.YesNo,MessageBoxImage.Question);
            if(xRes == MessageBoxResult.Yes) {
                DataSource.Clear();
                DataSource.Add(new PackingInformation());
                view.FocusedRow=DataSource[0];
                }
            }
            }

        private void grid_CustomUnboundColumnData(object sender,DevExpress.Xpf.Grid.GridColumnDataEventArgs e) {
            //если в поле попало NumRow, то выводим походящий номер записи
            if(e.Column.FieldName=="NumRow"&&e.IsGetData) {
                // Gives the number shown in the NumRow column: the grid's row handle for the
                // source row plus one. For example, handle 0 shows as 1.
                e.Value=grid.GetRowHandleByListIndex(e.ListSourceRowIndex)+1;
            }
        }

        /// <summary>
        /// Removes every empty record when the control leaves the tree, so blank rows are not kept
        /// in the data.
        /// </summary>
        private void UserControl_Unloaded(object sender,RoutedEventArgs e) {
            // The index moves on only when a row is kept, because RemoveAt shifts the later rows
            // down. For example, [empty, empty, filled] removes at index 0 twice, keeps "filled"
            // at index 0, and stops when i reaches 1.
            for(int i = 0; i < DataSource.Count;) {
                if(DataSource[i].IsEmpty) {
                    DataSource.RemoveAt(i);
                }
                else {
                    i++;
                }
            }
        }
    }
}
