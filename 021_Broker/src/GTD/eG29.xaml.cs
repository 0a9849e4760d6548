/*
 * Edits the TOItem list of a G29 object through a DevExpress grid and editors bound to the focused
 * row. Assigning DataSource puts the list into the grid, makes sure it has at least one row and
 * focuses the last one. The add, delete and delete-all handlers move focus to the new or last
 * remaining row. The dictionary chosen by the document date can be opened on the focused row with
 * F2, the links or a double click, and a code typed into the code editor is matched against that
 * dictionary's records. When the control unloads, the data source's ClearEmpty is called.
 */
using System;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;
using System.Windows.Input;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Editors;

namespace Broker.GTD
{
    /// <summary>
    /// Interaction logic for eG29.xaml
    /// </summary>
    public partial class eG29 : UserControl
    {
        public static readonly DependencyProperty DataSourceProperty
                    = DependencyProperty.Register("DataSource",
                     typeof(BrokerDataClasses.G29), typeof(eG29),
                      new PropertyMetadata(DataSourceChanged));

        public eG29()
        {
            InitializeComponent();
        }

        public BrokerDataClasses.G29 DataSource
        {
            set { SetValue(DataSourceProperty, value); }
            get { return (BrokerDataClasses.G29)GetValue(DataSourceProperty); }
        }

        /// <summary>
        /// Throws on null or a non-G29 value. A G29 with an empty list gets one new TOItem built
        /// from its MainObject, so the grid always has a row to focus and edit; the last row is
        /// then focused, e.g. a list of three items focuses the third.
        /// </summary>
        private static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null)
            {
                throw new Exception("eG18.DataSource не может быть null.");
            }

            eG29 eG29 = (eG29)sender;

            if (e.NewValue is BrokerDataClasses.G29)
            {

                BrokerDataClasses.G29 dataSource = (BrokerDataClasses.G29)e.NewValue;
                eG29.grid.ItemsSource = dataSource.List;
                if (dataSource.List.Count == 0)
                {
                    BrokerDataClasses.TOItem rec = new BrokerDataClasses.TOItem(dataSource.MainObject);
                    dataSource.List.Add(rec);
                }

                eG29.view.FocusedRow = dataSource.List[dataSource.List.Count - 1];
            }
            else
            {
                throw new Exception("eG29.DataSource не поддерживает тип данных \"" + e.NewValue.GetType().FullName + "\"");
            }
        }

        private void ClassKeyUp(object sender, KeyEventArgs e)
        {
            // Return pushes the focused editor's value into its binding and then moves focus to
            // the next element, so entry can go field to field by keyboard; F2 opens the
            // dictionary instead.
            if (e.Key == Key.Return && Keyboard.FocusedElement != null)
            {
                Utils.RefreshBinding(sender);
                ((UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
            else if (e.Key == Key.F2)
            {
                OpenSpr();
            }
        }

        private void bAdd_Click(object sender, RoutedEventArgs e)
        {
            // The new row shares the data source's MainObject and is focused, and focus goes to
            // the code editor so typing starts there; Handled stops the click from travelling
            // further.
            BrokerDataClasses.TOItem rec = new BrokerDataClasses.TOItem(this.DataSource.MainObject);
            DataSource.List.Add(rec);
            view.FocusedRow = rec;

            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), eCodeTO);

            e.Handled = true;
        }

        private void bDelete_Click(object sender, RoutedEventArgs e)
        {
            BrokerDataClasses.TOItem item = grid.GetFocusedRow() as BrokerDataClasses.TOItem;
            if (item == null)
            {
                MessageBox.Show("Выберите запись для удаления!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            else
            {
                MessageBoxResult result = MessageBox.Show("Вы действительно хотите удалить выбранную запись?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (result == MessageBoxResult.Yes)
                {
                    DataSource.List.Remove(item);
                    // After removal the last remaining row gets focus; if the list is now empty,
                    // no row is focused.
                    if (DataSource.List.Count > 0)
                        view.FocusedRow = DataSource.List[DataSource.List.Count - 1];
                }
            }
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            (this.Tag as LayerManager).BackLayer(Panel.GetZIndex(this));
        }

        private void linkCodeTO_Click(object sender, RoutedEventArgs e)
        {
            if (grid.View.FocusedRow != null)
                OpenSpr();
        }

        private void linkNameTO_Click(object sender, RoutedEventArgs e)
        {
            if (grid.View.FocusedRow != null)
                OpenSpr();
        }

        /// <summary>
        /// Fetches the dictionary for the document date with fixed arguments and lets it work on
        /// the focused row, then sends focus to the add button.
        /// </summary>
        private void OpenSpr()
        {
            var docDate = BrokerDataClasses.Service.GTDService.GetDocumentDate(DataSource);
            var spr = BrokerDataClasses.AppData.Dictionarys.GetDictionary(14, 570, docDate);
            spr.Exec(grid.View.FocusedRow, null);

            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), bAdd);
        }

        private void linkCountry_Click(object sender, RoutedEventArgs e)
        {
            if (grid.View.FocusedRow != null)
                OpenSpr();
        }

        private void eCodeTO_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return && Keyboard.FocusedElement != null && sender == eCodeTO)
            {
                // An empty code removes the focused row and steps back a layer; the steps after
                // this block still run, and SetDataFromSpr returns at once for blank text.
                if (String.IsNullOrEmpty(eCodeTO.Text))
                {
                    this.DataSource.List.Remove(view.FocusedRow as BrokerDataClasses.TOItem);
                    (this.Tag as LayerManager).BackLayer(Panel.GetZIndex(this));
                }

                SetDataFromSpr((sender as TextEdit)?.Text);
                Utils.RefreshBinding(sender);
                ((UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
            else if (e.Key == Key.F2)
            {
                OpenSpr();
            }
        }

        private void grid_CustomColumnDisplayText(object sender, CustomColumnDisplayTextEventArgs e)
        {

        }

        private void eCountryTO_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (grid.View.FocusedRow != null)
                OpenSpr();
        }

        /// <summary>
        /// Leaving the code field fills the row from the dictionary the same way Return does, but
        /// only while a row is focused.
        /// </summary>
        private void eCodeTO_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (grid.View.FocusedRow == null)
                return;

            SetDataFromSpr((sender as TextEdit)?.Text);
            Utils.RefreshBinding(sender);
        }

        private void eNameTO_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (grid.View.FocusedRow == null)
                return;

            Utils.RefreshBinding(sender);
        }

        private void grid_CustomUnboundColumnData(object sender, GridColumnDataEventArgs e)
        {
            if (e.Column.FieldName == "NumRow")
            {
                // Fills the unbound NumRow column with a one-based number taken from the grid's
                // row handle: the row with handle 0 shows 1.
                if (e.IsGetData)
                    e.Value = this.grid.GetRowHandleByListIndex(e.ListSourceRowIndex) + 1;
            }
        }

        /// <summary>
        /// Does nothing on an empty list. Otherwise, after confirmation, it clears the list and
        /// adds one fresh TOItem, so the grid again holds exactly one row, which gets focus.
        /// </summary>
        private void bDeleteAll_Click(object sender, RoutedEventArgs e)
        {
            if (DataSource.List.Count > 0)
            {
                MessageBoxResult result = MessageBox.Show("Вы действительно хотите удалить все записи?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (result == MessageBoxResult.Yes)
                {
                    DataSource.List.Clear();
                    DataSource.List.Add(new BrokerDataClasses.TOItem(this.DataSource.MainObject));
                    view.FocusedRow = DataSource.List[0];
                }
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            this.DataSource.ClearEmpty();
        }

        private void bInstruction_Click(object sender, RoutedEventArgs e)
        {
            Helper.OpenInstruction(DataSource, "g29");
        }

        /// <summary>
        /// Returns without change if no TOItem is focused, the code is blank, or it equals the
        /// row's current Code, so re-entering the same code keeps the row as it is. Otherwise it
        /// takes the first dictionary record whose Code or CustomsCode equals the text and lets the
        /// row copy it through Assign; no match leaves the row untouched.
        /// </summary>
        private void SetDataFromSpr(string code)
        {
            var row = view.FocusedRow as BrokerDataClasses.TOItem;
            if (row == null || string.IsNullOrWhiteSpace(code) || code == row.Code)
                return;

            var docDate = BrokerDataClasses.Service.GTDService.GetDocumentDate(DataSource);
            var spr = (BrokerDataClasses.AppData.Dictionarys.GetDictionary(14, 570, docDate) as BrokerDataClasses.Spr.sprCustoms);
            var rec = spr?.List?.Cast<BrokerDataClasses.Spr.sprCustomsRec>()?.FirstOrDefault(s => s.Code == code || s.CustomsCode == code);
            if (rec != null)
                (view.FocusedRow as BrokerDataClasses.TOItem)?.Assign(rec);
        }
    }
}
