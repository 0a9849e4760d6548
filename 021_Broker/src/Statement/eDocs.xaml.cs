/*
 * Editable grid over a statement's G7DocList, with a document-name dropdown that merges the
 * standard names with names already typed into rows. Assigning DataSource binds the grid, seeds
 * one empty row if the list is empty, focuses the first row and rebuilds the dropdown. The buttons
 * add, delete or clear rows, and clearing also leaves one empty row. On unload, rows whose
 * IsEmpty() is true are removed. The back button returns through the LayerManager held in Tag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Broker.Statement
{
    /// <summary>
    /// Логика взаимодействия для eDocs.xaml
    /// </summary>
    public partial class eDocs : UserControl
    {
        public UIElement DefaultElement { get { return eDocName; } }

        public eDocs()
        {
            InitializeComponent();
            // DateTime.MinValue serves as the null value for both the grid column and the date
            // editor, so it is displayed as an empty date.
            var s = new DevExpress.Xpf.Editors.Settings.DateEditSettings();
            s.NullValue = DateTime.MinValue;
            clmDocDate.EditSettings = s;
            eDocDate.NullValue = DateTime.MinValue;
        }

        /// <summary>
        /// Rebuilds the dropdown from the standard names plus each non-blank row name, upper-cased
        /// and trimmed, that does not already match a Name exactly. For example, standard
        /// ["INVOICE"] and rows " contract " and "INVOICE" give the sorted list ["CONTRACT",
        /// "INVOICE"].
        /// </summary>
        private void ReloadDocNames()
        {
            var list = new List<BrokerDataClasses.Statement.DocName>();
            BrokerDataClasses.Statement.StatementDocNames.DocNames.ForEach(a => { list.Add(a); });
            // Проходим по всем полям и добавляем в список отсутствующие
            foreach (var d in DataSource.G7DocList.Where(a => a.DocName != null && a.DocName.Trim().Length > 0).Select(a => a.DocName.ToUpper().Trim()).ToList())
            {
                if (!list.Any(a => a.Name == d))
                {
                    var n = new BrokerDataClasses.Statement.DocName();
                    n.Name = d;
                    list.Add(n);
                }
            }
            eDocName.ItemsSource = list.OrderBy(a => a.Name).Select(a => a.Name).ToList();
        }

        public static readonly DependencyProperty DataSourceProperty;

        static eDocs()
        {
            PropertyMetadata m = new PropertyMetadata(new PropertyChangedCallback(DataSourceChanged));
            // Registers DataSource so that every assignment runs DataSourceChanged.
            DataSourceProperty = DependencyProperty.Register("DataSource", typeof(BrokerDataClasses.Statement.StatementDoc),
                typeof(eDocs), m);
        }
        public BrokerDataClasses.Statement.StatementDoc DataSource
        {
            get { return this.GetValue(DataSourceProperty) as BrokerDataClasses.Statement.StatementDoc; }
            set { this.SetValue(DataSourceProperty, value); }
        }

        /// <summary>
        /// A null value or one of any type other than StatementDoc throws. An empty list receives a
        /// new DocInfo tied to MainObject, so the grid always has a row to type into.
        /// </summary>
        private static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null) throw new Exception("eDocs.DataSource не может быть null.");
            eDocs c = (eDocs)sender;
            if (e.NewValue is BrokerDataClasses.Statement.StatementDoc)
            {
                var d = (BrokerDataClasses.Statement.StatementDoc)e.NewValue;
                c.grid.ItemsSource = d.G7DocList;
                // Если документов нет, заполняем пустой строчкой
                if (d.G7DocList.Count == 0)
                {
                    var doc = new BrokerDataClasses.Statement.DocInfo((BrokerDataClasses.BrokerSaveObject)d.MainObject);
                    d.G7DocList.Add(doc);
                }
                // Делаем спозиционирование на первую строку
                if (d.G7DocList.Any())
                    c.view.FocusedRow = d.G7DocList[0];
                c.ReloadDocNames();
            }
            else
                throw new Exception("eDocs.DataSource не поддерживает тип данных \"" + e.NewValue.GetType().FullName + "\"");
        }

        /// <summary>
        /// Appends a row, focuses it in the grid and moves keyboard focus within this control's
        /// focus scope to the name editor.
        /// </summary>
        private void bAdd_Click(object sender, RoutedEventArgs e)
        {
            BrokerDataClasses.Statement.DocInfo doc = new BrokerDataClasses.Statement.DocInfo((BrokerDataClasses.BrokerSaveObject)DataSource.MainObject);
            DataSource.G7DocList.Add(doc);
            view.FocusedRow = doc;
            System.Windows.Input.FocusManager.SetFocusedElement(System.Windows.Input.FocusManager.GetFocusScope(this), eDocName);
        }

        /// <summary>
        /// Warns if no row is focused, and otherwise removes the row only after a Yes answer.
        /// </summary>
        private void bDelete_Click(object sender, RoutedEventArgs e)
        {
            BrokerDataClasses.Statement.DocInfo g45 = grid.GetFocusedRow() as BrokerDataClasses.Statement.DocInfo;
            if (g45 == null)
            {
                MessageBox.Show("Выберите запись для удаления!", "Внимание!", System.Windows.MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            MessageBoxResult r = MessageBox.Show("Вы действительно хотите удалить выбранную запись?", "Внимание!", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question);
            if (r == System.Windows.MessageBoxResult.Yes)
                DataSource.G7DocList.Remove(g45);
        }

        /// <summary>
        /// Tag is expected to hold the LayerManager. The layer at this control's Z-index is closed
        /// and the remembered layer type name is cleared.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            (Tag as LayerManager).BackLayer(Panel.GetZIndex(this));
            (Tag as LayerManager).LastLayerTypeName = "";
        }

        /// <summary>
        /// Enter first refreshes the sender's binding through Utils.RefreshBinding, then moves
        /// focus to the next element, so it works like Tab.
        /// </summary>
        private void ClassKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return && Keyboard.FocusedElement != null)
            {
                Utils.RefreshBinding(sender);
                ((System.Windows.UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }

        /// <summary>
        /// Asks only when rows exist. After clearing, one empty row is added and focused, matching
        /// the state DataSourceChanged sets up.
        /// </summary>
        private void bDeleteAll_Click(object sender, RoutedEventArgs e)
        {
            BrokerDataClasses.Statement.DocInfo g45 = grid.GetFocusedRow() as BrokerDataClasses.Statement.DocInfo;
            if (DataSource.G7DocList.Count > 0)
            {
                MessageBoxResult r = MessageBox.Show("Вы действительно хотите удалить все записи?", "Внимание!", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question);
                if (r == System.Windows.MessageBoxResult.Yes)
                {
                    DataSource.G7DocList.Clear();
                    DataSource.G7DocList.Add(new BrokerDataClasses.Statement.DocInfo((BrokerDataClasses.BrokerSaveObject)DataSource.MainObject));
                    view.FocusedRow = DataSource.G7DocList[0];
                }
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // The index advances only when nothing is removed, so consecutive empty rows are not
            // skipped. For [empty, empty, X], i stays at 0 twice and then X is kept.
            for (int i = 0; i < DataSource.G7DocList.Count; )
                if (DataSource.G7DocList[i].IsEmpty())
                    DataSource.G7DocList.RemoveAt(i);
                else
                    i++;
        }

        private void bInstruction_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Refreshing here makes a newly typed name appear in the dropdown.
        /// </summary>
        private void eDocName_LostFocus(object sender, RoutedEventArgs e)
        {
            ReloadDocNames();
        }
    }
}
