/*
 * User control that edits the item list of a PrevDoc, assigned through the DataSource dependency
 * property and shown in a grid. Assigning DataSource binds the grid to the list, adds one item
 * built from the document's MainObject if the list is empty, and focuses the first row. The add,
 * delete and delete-all buttons change that list, and delete-all leaves one fresh item behind.
 * Other handlers open a dictionary for the focused row, move focus on Enter, go back a layer
 * through the LayerManager held in Tag, and call ClearEmpty on the document when the control
 * unloads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using BrokerDataClasses;
using static BrokerDataClasses.AppData;
using BrokerDataClasses.Service;
using BrokerDataClasses.StatementDT;

namespace Broker.StatementDT
{
    public partial class ePrevDoc : UserControl
    {
        /// <summary>
        /// Registered in the static constructor with DataSourceChanged as its change callback, so
        /// every assignment to DataSource passes through that check.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty;

        /// <summary>
        /// eCodeDoc is also the element that gets keyboard focus after a row is added.
        /// </summary>
        public UIElement DefaultElement { get { return eCodeDoc; } }

        public ePrevDoc()
        {
            InitializeComponent();
        }

        static ePrevDoc()
        {
            PropertyMetadata md = new PropertyMetadata(DataSourceChanged);

            DataSourceProperty = DependencyProperty.Register(
                "DataSource",
                typeof(PrevDoc),
                typeof(ePrevDoc),
                md);
        }

        public PrevDoc DataSource
        {
            get
            {
                return GetValue(DataSourceProperty) as PrevDoc;
            }
            set
            {
                SetValue(DataSourceProperty, value);
            }
        }

        /// <summary>
        /// Throws for null and for any value that is not a PrevDoc; only a PrevDoc reaches the grid
        /// binding.
        /// </summary>
        static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null)
            {
                throw new Exception("ePrevDoc.DataSource не может быть null.");
            }

            ePrevDoc us = (ePrevDoc)sender;

            if (e.NewValue is PrevDoc)
            {
                PrevDoc doc = (PrevDoc)e.NewValue;

                us.grid.ItemsSource = doc.List;

                // An empty list gets one new item tied to MainObject, so the grid has a row to
                // edit; for example, a document with zero items ends up with one item, which is
                // then focused.
                if (doc.List.Count == 0)
                {
                    PrevDocItem item = new PrevDocItem((BrokerSaveObject)doc.MainObject); 
                    doc.List.Add(item);
                }

                if (doc.List.Any())
                {
                    us.view.FocusedRow = doc.List[0];
                }
            }
            else
            {
                throw new Exception("ePrevDoc.DataSource не поддерживает тип данных \"" + e.NewValue.GetType().FullName + "\"");
            }
        }

        private void bAdd_Click(object sender, RoutedEventArgs e)
        {
            // The new item is focused in the grid, then keyboard focus goes to eCodeDoc within
            // this control's focus scope, so typing starts on the new row.
            PrevDocItem item = new PrevDocItem((BrokerSaveObject)DataSource.MainObject);
            DataSource.List.Add(item);
            view.FocusedRow = item;
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), eCodeDoc);
        }

        private void bDelete_Click(object sender, RoutedEventArgs e)
        {
            // Deletes only the focused row, and only after a Yes/No confirmation; with no focused
            // item it shows a notice and returns.
            PrevDocItem item = grid.GetFocusedRow() as PrevDocItem;

            if (item == null)
            {
                MessageBox.Show("Выберите запись для удаления!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            MessageBoxResult res = MessageBox.Show(
                    "Вы действительно хотите удалить выбранную запись?",
                    "Внимание!",
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Question
                );

            if (res == MessageBoxResult.Yes)
            {
                DataSource.List.Remove(item);
            }
        }

        /// <summary>
        /// Tag must hold a LayerManager; the control passes its own Z index to BackLayer and then
        /// resets LastLayerTypeName to an empty string.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            (Tag as LayerManager).BackLayer(Panel.GetZIndex(this));
            (Tag as LayerManager).LastLayerTypeName = "";
        }

        private void ClassKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // On Enter, the sender's binding is refreshed first, and then focus moves to the next
            // element in tab order.
            if (e.Key == System.Windows.Input.Key.Return &&
                System.Windows.Input.Keyboard.FocusedElement != null)
            {
                Utils.RefreshBinding(sender);
                (System.Windows.Input.Keyboard.FocusedElement as UIElement).
                    MoveFocus(new System.Windows.Input.TraversalRequest(
                        System.Windows.Input.FocusNavigationDirection.Next));
            }
        }

        private void linkCodeDoc_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing without a focused row; otherwise the dictionary is fetched for the date
            // GTDService returns for this document, executed on the focused row, and focus then
            // goes to eRegNumber.
            if(grid.View.FocusedRow != null)
            {
                DateTime date = GTDService.GetDocumentDate(DataSource);
                Dictionarys.GetDictionary(33, date).Exec(grid.View.FocusedRow, null);

                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), eRegNumber);
            }
        }

        private void bDeleteAll_Click(object sender, RoutedEventArgs e)
        {
            // An empty list skips the prompt. After confirmation the list is cleared and refilled
            // with one new item, the same state DataSourceChanged sets up, and that item is
            // focused.
            if (DataSource.List.Count > 0)
            {
                MessageBoxResult res = MessageBox.Show(
                    "Вы действительно хотите удалить все записи?",
                    "Внимание!",
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Question
                );

                if (res == MessageBoxResult.Yes)
                {
                    DataSource.List.Clear();
                    DataSource.List.Add(new PrevDocItem((BrokerSaveObject)DataSource.MainObject));
                    view.FocusedRow = DataSource.List[0];
                }
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Runs ClearEmpty on the document each time the control is unloaded.
            DataSource.ClearEmpty();
        }

        private void bInstruction_Click(object sender, RoutedEventArgs e)
        {
            // Passes the document together with the key "g40" to Helper.OpenInstruction.
            Helper.OpenInstruction(DataSource, "g40");
        }
    }
}
