/*
 * Edits the list of identification means held by a G20 object in a grid. SetDataSource must run
 * first: it keeps the object, fills the code combo from the identification-means dictionary for
 * the document's date, binds the grid to data.List and makes sure the list has a row. The add,
 * delete and delete-all buttons change that same list and move grid focus to keep a row selected.
 * On unload the data's ClearEmpty is called.
 */
using BrokerDataClasses;
using BrokerDataClasses.Spr;
using BrokerDataClasses.Transit;
using G20 = BrokerDataClasses.Transit.G20;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Broker.Transit
{
    /// <summary>
    /// Логика взаимодействия для eG20_r2.xaml
    /// </summary>
    public partial class eG20_r2 : UserControl
    {
        /// <summary>
        /// Set only by SetDataSource, and every handler below dereferences it, so none of them
        /// works before that call.
        /// </summary>
        private G20 _data;

        public eG20_r2()
        {
            InitializeComponent();
        }

        public UIElement DefaultElement
        {
            get { return eCustomsIdentificationMethodCode; }
        }

        public void SetDataSource(G20 data)
        {
            _data = data;

            // The dictionary is requested for the document's date, so the combo lists the codes
            // that apply on that date.
            var date = BrokerDataClasses.Service.GTDService.GetDocumentDate(data);
            var sprList = (sprIdentificationMeans)(AppData.Dictionarys.GetDictionary(SprCode.sprIdentificationMeans, date));
            // A blank entry goes first so the combo can show no code, followed by the records
            // sorted by Code, e.g. codes "2","1" give "", "1", "2".
            var LString = new List<sprIdentificationMeansRec>{new sprIdentificationMeansRec{Code="",Name=""}};
            LString.AddRange((sprList.List as IEnumerable<sprIdentificationMeansRec>).OrderBy(x => x.Code));
            eCustomsIdentificationMethodCode.ItemsSource = LString;

            grid.ItemsSource = data.List;
            // An empty list gets one new row so the editor always has a focused row to edit.
            if (data.List.Count == 0)
                data.List.Add(new IdentifierMeans(((BrokerSaveObject)data.MainObject)));
            view.FocusedRow = data.List[data.List.Count - 1];
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            (Tag as LayerManager).BackLayer(Panel.GetZIndex(this));
        }

        private void ClassKeyUp(object sender, KeyEventArgs e)
        {
            // Enter acts like Tab: the sender's binding is refreshed and focus moves to the next
            // element.
            if (e.Key == Key.Return && Keyboard.FocusedElement != null)
            {
                Utils.RefreshBinding(sender);
                (Keyboard.FocusedElement as UIElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
            
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            _data.ClearEmpty();
        }

        private void bInstruction_Click(object sender, RoutedEventArgs e)
        {
            string filePath = Core.FileUtils.GetPath() + @"Instructions\TD.docx";
            if (!System.IO.File.Exists(filePath))
            {
                // A missing instructions file raises an exception instead of showing a message.
                throw new Exception(string.Format("Не найден файл \"{0}\".", filePath));
            }
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(filePath));
        }

        private void bAdd_Click(object sender, RoutedEventArgs e)
        {
            var newRow = new IdentifierMeans(((BrokerSaveObject)_data.MainObject));
            _data.List.Add(newRow);
            view.FocusedRow = newRow;
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), eCustomsIdentificationMethodCode);
        }

        private void bDelete_Click(object sender, RoutedEventArgs e)
        {
            IdentifierMeans row = grid.GetFocusedRow() as IdentifierMeans;
            // With no focused row nothing is deleted, and the user is told to pick one.
            if(row == null)
            {
                MessageBox.Show("Выберите запись для удаления!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            MessageBoxResult dialogResult = MessageBox.Show("Вы действительно хотите удалить выбранную запись?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (dialogResult == MessageBoxResult.Yes)
            {
                _data.List.Remove(row);
            }
        }

        private void bDeleteAll_Click(object sender, RoutedEventArgs e)
        {
            IdentifierMeans row = grid.GetFocusedRow() as IdentifierMeans;
            // On an empty list nothing happens and no prompt is shown.
            if (_data.List.Count > 0)
            {
                MessageBoxResult dialogResult = MessageBox.Show("Вы действительно хотите удалить все записи?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (dialogResult == MessageBoxResult.Yes)
                {
                    _data.List.Clear();
                    // After clearing, one blank row is added back, keeping the same
                    // at-least-one-row rule as SetDataSource.
                    _data.List.Add(new IdentifierMeans(((BrokerSaveObject)_data.MainObject)));
                    view.FocusedRow = _data.List[0];
                }
            }
        }

        private void grid_CustomUnboundColumnData(object sender, GridColumnDataEventArgs e)
        {
            if (e.Column.FieldName == "NumRow" && e.IsGetData)
            {
                // Row numbers are the 1-based grid row handle rather than the list index, so
                // numbering follows the order shown in the grid.
                e.Value = grid.GetRowHandleByListIndex(e.ListSourceRowIndex) + 1;
            }
        }
    }
}
