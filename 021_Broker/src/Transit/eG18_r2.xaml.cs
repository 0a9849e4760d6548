/*
 * A WPF user control edits the TransportMeans_r2 rows held in a G18_r2 object through a DevExpress
 * grid and four combo boxes. SetDataSource must run first. It stores the data, fills the combo
 * boxes from reference dictionaries, binds the grid to data.List and focuses a row. The button
 * handlers add, delete or clear rows, and the link handlers run a dictionary's Exec on the focused
 * row. All handlers share _data and view.FocusedRow, and unloading calls ClearEmpty on the data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BrokerDataClasses;
using BrokerDataClasses.Service;
using BrokerDataClasses.Spr;
using BrokerDataClasses.Transit;
using Core; // FileUtils
using DevExpress.Xpf.Grid;

namespace Broker.Transit
{
    public partial class eG18_r2 : UserControl
    {
        /// <summary>
        /// Set only by SetDataSource, so every handler that reads it, including the unload handler,
        /// needs that call to have happened first.
        /// </summary>
        G18_r2 _data;

        public eG18_r2()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This is the transport mode combo, which bAdd_Click also focuses after adding a row.
        /// </summary>
        public UIElement DefaultElement => eUnifiedTransportModeCode;

        public void SetDataSource(G18_r2 data)
        {
            _data = data;

            DateTime dt = GTDService.GetDocumentDate(data);

            // ГСТП
            BaseDict.BaseDictionary transportTypeCodes = AppData.Dictionarys.GetDictionary(13, dt);
            // A blank entry with empty Code and Name goes first so the combo can show no choice,
            // and the dictionary items follow, sorted by Code.
            List<sprTransportRec> values13 = new List<sprTransportRec>() { new sprTransportRec() { Code = "", Name = "" } };
            values13.AddRange(from x in transportTypeCodes.List as IEnumerable<sprTransportRec>
                              orderby x.Code
                              select x);
            eUnifiedTransportModeCode.ItemsSource = values13;

            // ОКТС
            BaseDict.BaseDictionary transportKinds = AppData.Dictionarys.GetDictionary(58);
            // Unlike the other three dictionaries, dictionary 58 is fetched without the document
            // date.
            List<sprTransportKindsRec> values58 = new List<sprTransportKindsRec>() { new sprTransportKindsRec() { Code = "", Name = "" } };
            values58.AddRange(from x in transportKinds.List as IEnumerable<sprTransportKindsRec>
                              orderby x.Code
                              select x);
            eTransportTypeCode.ItemsSource = values58;

            // Марки ТС
            BaseDict.BaseDictionary transportMarks = AppData.Dictionarys.GetDictionary(59, dt);
            List<sprTransportMarksRec> values59 = new List<sprTransportMarksRec>() { new sprTransportMarksRec() { Code = "", Name = "" } };
            // Marks are sorted by Name, not Code, and still come after the blank entry.
            values59.AddRange(from x in transportMarks.List as IEnumerable<sprTransportMarksRec>
                              orderby x.Name
                              select x);
            eVehicleMakeCode.ItemsSource = values59;

            // Страна регистрации ТС
            BaseDict.BaseDictionary country = AppData.Dictionarys.GetDictionary(1, dt);
            // The country list gets no blank leading entry, unlike the three combos above.
            List<sprCountryRec> CountrySource = (from x in country.List as IEnumerable<sprCountryRec>
                                                 orderby x.Code
                                                 select x).ToList();
            // bug 5387 Для пустых Lat2 строковые IndexOf() некорректны.
            CountrySource.ForEach(x => { x.CodeLat2 = x.CodeLat2 == null ? "" : x.CodeLat2; });
            eRegistrationNationalityCountry.ItemsSource = CountrySource;

            grid.ItemsSource = data.List;
            // The grid never opens empty, because a first row is built from data.MainObject, as
            // every row this control creates is.
            if (data.List.Count == 0)
            {
                TransportMeans_r2 newRow = new TransportMeans_r2(data.MainObject);
                data.List.Add(newRow);
            }
            // The last row is focused, so with one row that is index 0.
            view.FocusedRow = data.List[data.List.Count - 1];
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            (this.Tag as LayerManager).BackLayer(Panel.GetZIndex(this));
        }

        private void ClassKeyUp(object sender, KeyEventArgs e)
        {
            // Only Enter is handled; the sender's binding is refreshed before focus moves to the
            // next element.
            if (e.Key == Key.Return && Keyboard.FocusedElement != null)
            {
                // bug 5982               
                Utils.RefreshBinding(sender);
                (Keyboard.FocusedElement as UIElement).MoveFocus(
                new TraversalRequest(FocusNavigationDirection.Next));
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            _data.ClearEmpty();
        }

        private void bInstruction_Click(object sender, RoutedEventArgs e)
        {
            // The path is joined by plain concatenation, so GetPath must return a value ending in
            // a separator. A missing file raises an exception carrying the full name instead of
            // starting a process.
            string fName = FileUtils.GetPath() + @"Instructions\TD.docx";
            if (!File.Exists(fName))
            {
                throw new Exception(
                    string.Format("Не найден файл \"{0}\".", fName));
            }
            System.Diagnostics.Process.Start(
                new System.Diagnostics.ProcessStartInfo(fName));
        }

        private void bAdd_Click(object sender, RoutedEventArgs e)
        {
            TransportMeans_r2 newRow = new TransportMeans_r2(_data.MainObject);
            _data.List.Add(newRow);
            view.FocusedRow = newRow;
            // Focus goes back to the first editor so the user can fill in the new row at once.
            FocusManager.SetFocusedElement(
                FocusManager.GetFocusScope(this), eUnifiedTransportModeCode);
        }

        private void bDelete_Click(object sender, RoutedEventArgs e)
        {
            // Null here means no row is focused, so the user is warned and nothing is removed.
            TransportMeans_r2 row = grid.GetFocusedRow() as TransportMeans_r2;
            if (row == null)
            {
                MessageBox.Show("Выберите запись для удаления!", "Внимание!",
                    MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            MessageBoxResult result = MessageBox.Show(
                "Вы действительно хотите удалить выбранную запись?",
                "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                _data.List.Remove(row);
            }
        }

        // bug 5485
        private void bDeleteAll_Click(object sender, RoutedEventArgs e)
        {
            TransportMeans_r2 row = grid.GetFocusedRow() as TransportMeans_r2;
            // With an empty list nothing happens and no prompt is shown.
            if (_data.List.Count > 0)
            {
                MessageBoxResult result = MessageBox.Show(
                    "Вы действительно хотите удалить все записи?",
                    "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (result == MessageBoxResult.Yes)
                {
                    _data.List.Clear();
                    // After clearing, one fresh row is added so the grid keeps at least one row,
                    // the same rule SetDataSource applies.
                    _data.List.Add(new TransportMeans_r2(_data.MainObject));
                    view.FocusedRow = _data.List[0];
                }
            }
        }

        private void grid_CustomUnboundColumnData(object sender, GridColumnDataEventArgs e)
        {
            if (e.Column.FieldName == "NumRow" && e.IsGetData)
            {
                // The number shown is the grid's row handle plus one, so it follows the displayed
                // order, not list order. For example, a list item shown first gets 1.
                e.Value = grid.GetRowHandleByListIndex(e.ListSourceRowIndex) + 1;
            }
        }

        private void linkUnifiedTransportModeCode_Click(object sender, RoutedEventArgs e)
        {
            // Exec runs only when a row is focused, but focus returns to the matching combo either
            // way.
            if (view.FocusedRow != null)
            {
                DateTime dt = GTDService.GetDocumentDate(_data);
                AppData.Dictionarys.GetDictionary(13, dt).Exec(view.FocusedRow);
            }
            eUnifiedTransportModeCode.Focus();
        }

        private void linkTransportTypeCode_Click(object sender, RoutedEventArgs e)
        {
            if (view.FocusedRow != null)
            {
                AppData.Dictionarys.GetDictionary(58).Exec(view.FocusedRow);
            }
            eTransportTypeCode.Focus();
        }

        private void linkVehicleMakeCode_Click(object sender, RoutedEventArgs e)
        {
            if (view.FocusedRow != null)
            {
                DateTime dt = GTDService.GetDocumentDate(_data);
                AppData.Dictionarys.GetDictionary(59, dt).Exec(view.FocusedRow);
            }
            eVehicleMakeCode.Focus();
        }

        private void linkRegistrationNationalityCountry_Click(object sender, RoutedEventArgs e)
        {
            if (view.FocusedRow != null)
            {
                DateTime dt = GTDService.GetDocumentDate(_data);
                // Unlike the other links, this one casts the focused row to TransportMeans_r2 and
                // passes its RegistrationNationalityCountry rather than the row itself.
                AppData.Dictionarys.GetDictionary(1, dt).Exec(((TransportMeans_r2)view.FocusedRow).RegistrationNationalityCountry);
            }
            eRegistrationNationalityCountry.Focus();
        }
    }
}
