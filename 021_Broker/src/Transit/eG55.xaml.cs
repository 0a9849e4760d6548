/*
 * A WPF user control that shows the entries of a G55 object's List in a grid and edits the focused
 * entry. Setting DataSource makes the list the grid's items, adds a blank entry when the list is
 * empty and focuses the last entry. Add, copy and delete buttons change the list and then move the
 * focused row. Lookup handlers take the document date from DataSource and run a dictionary against
 * the focused row or an object nested in it, then return focus to a field. F2 on certain editors
 * calls the matching lookup handler, and Enter moves focus forward.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using static BrokerDataClasses.AppData;

namespace Broker.Transit
{
    /// <summary>
    /// Сведения о перегрузках
    /// </summary>
    public partial class eG55 : UserControl
    {
        #region Dependency Properties
        /// <summary>
        /// Every change of DataSource re-runs DataSourceChanged, which resets the grid's items and
        /// the focused row.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty =
          DependencyProperty.Register("DataSource", typeof(BrokerDataClasses.Transit.G55), typeof(eG55),
              new PropertyMetadata(new PropertyChangedCallback(DataSourceChanged)));
        #endregion
        #region Constructors
        /// <summary>
        /// Конструктор по умолчанию.
        /// </summary>
        public eG55()
        {
            this.InitializeComponent();
        }
        #endregion
        #region Properties

        /// <summary>
        /// The null check comes before GetType is called in the error message, so that call never
        /// sees null.
        /// </summary>
        private static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null) throw new Exception("G55.DataSource не может быть null.");
            eG55 control = ((eG55)sender);
            if (e.NewValue is BrokerDataClasses.Transit.G55)
            {
                BrokerDataClasses.Transit.G55 obj = (BrokerDataClasses.Transit.G55)e.NewValue;
                // AddNew works on the list itself, so the blank entry becomes part of the data; an
                // empty list gets one entry and List[0] is focused, while a list of three focuses
                // List[2].
                control.grid.ItemsSource = obj.List;
                if (obj.List.Count == 0) obj.List.AddNew();
                control.view.FocusedRow = obj.List[obj.List.Count - 1];
            }
            else throw new Exception("eG44_.DataSource не поддерживает тип данных \"" + e.NewValue.GetType().FullName + "\"");
        }
        /// <summary>
        /// Получает или задает источник данных для многих свойств класса.
        /// </summary>
        public BrokerDataClasses.Transit.G55 DataSource
        {
            // Uses as, unlike eG53's direct cast; before any value is set this returns null.
            get { return GetValue(DataSourceProperty) as BrokerDataClasses.Transit.G55; }
            set
            {
                SetValue(DataSourceProperty, value);
            }
        }
        #endregion
        /// <summary>
        /// InitializeComponent must run before the value is set, because DataSourceChanged writes
        /// to grid and view, which it creates.
        /// </summary>
        public eG55(object dataSource)
        {
            this.InitializeComponent();
            this.SetValue(DataSourceProperty, dataSource);
        }
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            (this.Tag as LayerManager).BackLayer(Panel.GetZIndex(this));
        }

        /// <summary>
        /// F2 routes by sender: office code or name calls the office lookup, country code or name
        /// calls the country lookup, and transport nationality calls the transport lookup.
        /// </summary>
        private void ClassKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                ((UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            else if (e.Key == Key.F2)
            {
                if (sender == this.eReloadingCustomsOfficeCode || sender == this.eReloadingCustomsOfficeName)
                    Hyperlink_Click(null, null);
                else if (sender == this.eReloadCountryCode || sender == this.eReloadCountryName)
                    Hyperlink_Click_2(null, null);
                else if (sender == this.eTransportMeansNationalityCode)
                    Hyperlink_Click_1(null, null);

            }
        }
        /// <summary>
        /// Returned by the add and copy handlers as the editor to focus after a new entry is
        /// created.
        /// </summary>
        public System.Windows.UIElement DefaultElement
        {
            get
            {
                return eReloadingCustomsOfficeCode;
            }
        }


        /// <summary>
        /// With no focused row the lookup is skipped but focus still moves; Exec receives the whole
        /// focused entry.
        /// </summary>
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            if (this.view.FocusedRow != null)
            {
                var doc_date = BrokerDataClasses.Service.GTDService.GetDocumentDate(this.DataSource);
                Dictionarys.GetDictionary(14, 570, doc_date).Exec(this.view.FocusedRow, null);
            }
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), eReloadingCustomsOfficeCode);
        }

        /// <summary>
        /// The focused row is cast to G55_Data and Exec receives its nested
        /// ReloadingTransportMeans.Country object.
        /// </summary>
        private void Hyperlink_Click_1(object sender, RoutedEventArgs e)
        {
            if (this.view.FocusedRow != null)
            {
                var doc_date = BrokerDataClasses.Service.GTDService.GetDocumentDate(this.DataSource);
                Dictionarys.GetDictionary(1, doc_date).Exec((this.view.FocusedRow as BrokerDataClasses.Transit.G55_Data).ReloadingTransportMeans.Country, null);
            }
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), eTransportMeansNationalityCode);
        }

        /// <summary>
        /// Runs the same dictionary as Hyperlink_Click_1 but on ReloadCountry, and returns focus to
        /// the country name editor, not the code editor.
        /// </summary>
        private void Hyperlink_Click_2(object sender, RoutedEventArgs e)
        {
            if (this.view.FocusedRow != null)
            {
                var doc_date = BrokerDataClasses.Service.GTDService.GetDocumentDate(this.DataSource);
                Dictionarys.GetDictionary(1, doc_date).Exec((this.view.FocusedRow as BrokerDataClasses.Transit.G55_Data).ReloadCountry, null);
            }
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), eReloadCountryName);
        }

        /// <summary>
        /// The new entry gets DataSource.MainObject cast to BrokerSaveObject, which is null if it
        /// is another type; it is appended, focused, and typing starts in the office code editor.
        /// </summary>
        private void bAdd_Click(object sender, RoutedEventArgs e)
        {
            var data = new BrokerDataClasses.Transit.G55_Data(this.DataSource.MainObject as BrokerDataClasses.BrokerSaveObject);
            this.DataSource.List.Add(data);
            this.view.FocusedRow = data;
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), DefaultElement);
        }

        /// <summary>
        /// If confirmed, the entry is removed and the last remaining one is focused; removing one
        /// of three leaves two and focuses List[1]. Emptying the list adds no blank entry, unlike
        /// DataSourceChanged.
        /// </summary>
        private void bDelete_Click(object sender, RoutedEventArgs e)
        {
            var data = grid.GetFocusedRow() as BrokerDataClasses.Transit.G55_Data;
            if (data == null) { MessageBox.Show("Выберите запись для удаления!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk); return; }
            var result = MessageBox.Show("Вы действительно хотите удалить выбранную запись?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                this.DataSource.List.Remove(data);
                if (this.DataSource.List.Count > 0) this.view.FocusedRow = this.DataSource.List[this.DataSource.List.Count - 1];
            }
        }

        /// <summary>
        /// Assign runs before FocusedRow is reassigned, so it copies from the row focused at that
        /// point into the newly appended entry.
        /// </summary>
        private void bCopy21_Click(object sender, RoutedEventArgs e)
        {
            var data = new BrokerDataClasses.Transit.G55_Data(this.DataSource.MainObject as BrokerDataClasses.BrokerSaveObject);
            this.DataSource.List.Add(data);
            data.Assign(this.view.FocusedRow);
            this.view.FocusedRow = data;
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), DefaultElement);
        }
    }
}
