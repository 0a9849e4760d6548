/*
 * A WPF control that edits the TOItem rows of a G53 in a DevExpress grid, bound through the
 * DataSource dependency property. Assigning DataSource points the grid at DataSource.List, makes
 * sure the list has at least one row and focuses the last row. The add, delete and delete-all
 * buttons change that same list and move focus to match. The link buttons and F2 open dictionary
 * 14/570 with the document date and run it against the focused row.
 */
using BrokerDataClasses;
using static BrokerDataClasses.AppData;
using BrokerDataClasses.Service;
using DevExpress.Xpf.Grid;
using Sector.Core;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;

namespace Broker.GTD
{
    /// <summary>
    /// Таможенный орган
    /// </summary>
    public partial class eG53 : UserControl
    {
        public eG53()
        {
            InitializeComponent();
        }

        public UIElement DefaultElement
        {
            get { return eCodeTO; }
        }

        public static readonly DependencyProperty DataSourceProperty;
        
        static eG53()
        {
            // Registering DataSourceChanged in the metadata makes WPF call it each time DataSource
            // takes a new value, so the grid binding is set up there and not in the constructor.
            var metadata = new PropertyMetadata(DataSourceChanged);
            DataSourceProperty = DependencyProperty.Register("DataSource", typeof(G53), typeof(eG53), metadata);
        }

        public G53 DataSource
        {
            get
            {
                return (G53)GetValue(DataSourceProperty);
            }
            set
            {
                SetValue(DataSourceProperty, value);
            }
        }

        static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null)
            {
                throw new Exception("eG53.DataSource не может быть null.");
            }

            var control = (eG53)sender;

            if (e.NewValue is G53)
            {
                var ds = (G53)e.NewValue;
                control.grid.ItemsSource = ds.List;

                // An empty list gets one new row so that there is always a row to edit and index
                // Count - 1 below is valid. For example, Count 0 becomes 1 after AddNew, and
                // List[0] is focused.
                if (ds.List.Count == 0)
                {
                    ds.List.AddNew();
                }

                control.view.FocusedRow = ds.List[ds.List.Count - 1];
            }
            else
            {
                throw new Exception("eG53.DataSource не поддерживает тип данных \"" + e.NewValue.GetType().FullName + "\"");
            }
        }

        /// <summary>
        /// Tag must hold a LayerManager, because the cast result is used without a null check. The
        /// control passes its own Z index so that the manager knows which layer to leave.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            (Tag as LayerManager).BackLayer(Canvas.GetZIndex(this));
        }

        private void linkCodeTO_Click(object sender, RoutedEventArgs e)
        {
            if (grid.View.FocusedRow != null)
            {
                // The document date comes from the DataSource and is the dictionary's only
                // argument. The focused row is passed to Exec, and focus then moves on to the
                // country editor.
                var date = GTDService.GetDocumentDate(DataSource);
                Dictionarys.GetDictionary(14, 570, new object[] { date }).Exec(grid.View.FocusedRow, null);
                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), eCountryTO);
            }
        }

        /// <summary>
        /// This handler has the same body as linkCodeTO_Click, so the code link and the name link
        /// behave the same way.
        /// </summary>
        private void linkNameTO_Click(object sender, RoutedEventArgs e)
        {
            if (grid.View.FocusedRow != null)
            {
                var date = GTDService.GetDocumentDate(DataSource);
                Dictionarys.GetDictionary(14, 570, new object[] { date }).Exec(grid.View.FocusedRow, null);
                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), eCountryTO);
            }
        }

        private void ClassKeyUp(object sender, KeyEventArgs e)
        {
            // Enter moves focus to the next element in tab order, so it moves through the editors
            // like Tab does.
            if (e.Key == Key.Return)
            {
                ((UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
            else if (e.Key == Key.F2)
            {
                if (sender == eCodeTO || sender == eNameTO)
                {
                    // The handler ignores its arguments, so passing null is enough to start the
                    // dictionary lookup from the keyboard.
                    linkCodeTO_Click(null, null);
                }
            }
        }

        private void bAdd_Click(object sender, RoutedEventArgs e)
        {
            var item = new TOItem();
            DataSource.List.Add(item);
            view.FocusedRow = item;

            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), eCodeTO);

            // Setting Handled stops the routed click from bubbling to parent elements.
            e.Handled = true;
        }

        private void bDelete_Click(object sender, RoutedEventArgs e)
        {
            var item = grid.GetFocusedRow() as TOItem;
            // GetFocusedRow gives null when no TOItem row is focused, so the user is warned and
            // nothing is removed.
            if (item == null)
            {
                MessageBox.Show("Выберите запись для удаления!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            MessageBoxResult rsltMessageBox = MessageBox.Show("Вы действительно хотите удалить выбранную запись?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);

            if (rsltMessageBox == MessageBoxResult.Yes)
            {
                DataSource.List.Remove(item);

                // If the last row was removed, the list stays empty and no row gets focus. Unlike
                // delete-all, no replacement row is added here.
                if (DataSource.List.Count > 0)
                {
                    view.FocusedRow = DataSource.List[DataSource.List.Count - 1];
                }
            }
        }

        private void grid_CustomColumnDisplayText(object sender, CustomColumnDisplayTextEventArgs e)
        {
        }

        private void bDeleteAll_Click(object sender, RoutedEventArgs e)
        {
            var item = grid.GetFocusedRow() as TOItem;

            if (DataSource.List.Count > 0)
            {
                MessageBoxResult rsltMessageBox = MessageBox.Show("Вы действительно хотите удалить все записи?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);

                if (rsltMessageBox == MessageBoxResult.Yes)
                {
                    DataSource.List.Clear();
                    // After Clear, one fresh row tied to DataSource.MainObject is added so the
                    // grid is never left empty. That row is then focused.
                    DataSource.List.Add(new TOItem(DataSource.MainObject));

                    view.FocusedRow = DataSource.List[0];
                }
            }
        }

        private void grid_CustomUnboundColumnData(object sender, GridColumnDataEventArgs e)
        {
            if (e.Column.FieldName == "NumRow")
            {
                if (e.IsGetData)
                {
                    // The row handle follows the grid's displayed order, so numbers follow
                    // sorting, not list order. Adding one makes numbering start at 1: handle 0
                    // shows as 1.
                    e.Value = grid.GetRowHandleByListIndex(e.ListSourceRowIndex) + 1;
                }
            }
        }

    }
}
