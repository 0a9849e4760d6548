/*
 * A WPF user control that shows exchange rates for a picked date. Each currency's rate is shown
 * against the base currency that the country program selects, and the user can open a detail panel
 * per currency to see its history and to enter or delete manual rates. The constructor sets up the
 * shared Base and Database state from the given SQL connection, builds the list, settings and
 * detail controls, and wires their events. Setting the date picker then triggers
 * fillListOfCurrency, which rebuilds every RateControl tile from the LINQ to SQL context. The open
 * detail panel is tracked in the static Base.infoRate and Base.isInfoRegime, which ShowRateInfo
 * sets and CloseInfoPanel clears. Editor mode swaps the RatesEditor click handler between
 * OpenRateEditor and CloseRateEditor and saves IsEnabled flags on exit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using System.Collections.ObjectModel;
using CurrencyLibrary.ControlsUI;
using CurrencyLibrary.Core;
using System.Data.SqlClient;
using System.Globalization;
using CurrencyLibrary.Model;

using CurrencyExtension;

namespace CurrencyLibrary
{
    /// <summary>
    /// Логика взаимодействия для MainWindow.xaml
    /// </summary>
    public partial class MainWindow : UserControl
    {
        /// <summary>
        /// Main list view holding the date picker and tile container. fillListOfCurrency re-adds it
        /// to xContainter on every refill, and OpenSettings reassigns it from that container.
        /// </summary>
        public ListOfCurrency lstCurrency;
        /// <summary>
        /// Detail panel reused for whichever tile is opened. Its baseID and foreignID pick the
        /// currency pair that SaveNewRate, DeleteExistRate and FillGridAndChart read and write.
        /// </summary>
        public SelectedCurrencyControl selectedCurrency;
        public Settings settings;
        /// <summary>
        /// Its country program's enum name is used as the Alpha3 code of the base currency.
        /// </summary>
        private IRequestCountryProgram requestCountryProgram;

        /// <summary>
        /// Passed unchanged to WebWorker.SaveFromWeb when rates are downloaded.
        /// </summary>
        private IProxy proxy; 
        

        /// <summary>
        /// Overlay added to xMainContainer while a web update runs and removed when it ends. It is
        /// sized to the window in the constructor.
        /// </summary>
        private Preloader _preloader = new Preloader();
        /// <summary>
        /// Every tile built by the last fillListOfCurrency, including those of disabled currencies.
        /// The editor uses it to show hidden tiles again without a reload.
        /// </summary>
        private ObservableCollection<RateControl> lstRatesControl = new ObservableCollection<RateControl>();

        /// <summary>
        /// Arrow icons shared by all tiles: bmpUp marks a rise and bmpDown a fall in the base
        /// quantity.
        /// </summary>
        private BitmapImage bmpDown = new BitmapImage(new Uri("/CurrencyLibrary;component/Images/arrow.down.png", UriKind.Relative));
        private BitmapImage bmpUp = new BitmapImage(new Uri("/CurrencyLibrary;component/Images/arrow.up.png", UriKind.Relative));

        /// <summary>
        /// Brush for a positive change, frozen in the constructor so one instance can serve every
        /// tile.
        /// </summary>
        private SolidColorBrush greenCustomColor = new SolidColorBrush(new Color
                    {
                        A = 255,
                        R = 33,
                        G = 145,
                        B = 73
                    });

        /// <summary>
        /// Brush for a negative change, frozen like the green one.
        /// </summary>
        private SolidColorBrush redCustomColor = new SolidColorBrush(new Color
        {
            A = 255,
            R = 189,
            G = 39,
            B = 28
        });

        /// <summary>
        /// Shown in the list view's program info text.
        /// </summary>
        private const string programVersion = "1.2.0.0";

        /// <summary>
        /// The order of setup matters. Base and Database are initialized before the date picker is
        /// set, because setting it fires xRatesDate_SelectedDateChanged, and that handler runs the
        /// first fillListOfCurrency query against Database.context.
        /// </summary>
        public MainWindow(SqlConnection connection, IProxy proxy, CurrencyExtension.IRequestCountryProgram requestCountryProgram)
        {
            this.proxy = proxy;
           
            try
            {
                // Freezing makes the brushes immutable before they are assigned to many tiles.
                greenCustomColor.Freeze();
                redCustomColor.Freeze();
                InitializeComponent();
                // Done after InitializeComponent, since xMainWindow exists only once the XAML is
                // loaded.
                _preloader.Width = xMainWindow.Width;
                _preloader.Height = xMainWindow.Height;
                _preloader.Cursor = Cursors.Hand;
                _preloader.MouseMove += new MouseEventHandler(winMove);
                this.requestCountryProgram = requestCountryProgram;

                Base.writeToFile("Сейчас дернем с нета данные!");
                // Both static helpers get the same connection, and every later query depends on
                // this step.
                Base.InitializeApplication(connection);
                Database.InitializeApplication(connection);
                Base.writeToFile("Дернули!");

                Base.writeToFile("Настаиваем!");              
                settings = new Settings();
                settings.xBackToCurrency.MouseDown += new MouseButtonEventHandler(xBackToCurrency_MouseDown);
                Base.writeToFile("Настроили!");

                // The nested object initializer sets the Text of the list's existing xProgramInfo
                // element.
                lstCurrency = new ListOfCurrency { xProgramInfo = { Text = "Версия:" + programVersion } };
                lstCurrency.xRatesDate.SelectedDateChanged += new EventHandler<SelectionChangedEventArgs>(xRatesDate_SelectedDateChanged);
                lstCurrency.xUpdateRates.MouseLeftButtonDown += new MouseButtonEventHandler(xUpdateRates_MouseDown);
                // The date goes through a short date string to drop the time, so today at 14:30
                // becomes today at 00:00. The handler is wired just above, so this assignment,
                // when it changes the value, performs the first fill.
                lstCurrency.xRatesDate.SelectedDate = Convert.ToDateTime(DateTime.Now.ToShortDateString());
                
                selectedCurrency = new SelectedCurrencyControl();
                selectedCurrency.xSave.MouseDown += new MouseButtonEventHandler(SaveNewRate);
                // Enter in the base quantity box saves the rate, just as the Save button does.
                selectedCurrency.xManualBaseQty.KeyDown += new KeyEventHandler(MaybeSaveNewRate);
                selectedCurrency.xDelete.MouseDown += new MouseButtonEventHandler(DeleteExistRate);
                selectedCurrency.xBack.MouseDown += (o, e) =>
                {
                    CloseInfoPanel();
                };
                // Picking a grid row copies its values into the manual entry fields.
                selectedCurrency.xRatesGrid.SelectionChanged += new SelectionChangedEventHandler(SelectedCurrencyGridRowChanged);

                Base.writeToFile("Конец инициализации");

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Clears the static panel state, restores the orange title of the tile shown in the panel,
        /// and hides the panel. The list goes back to a height of 560, undoing the 240 that
        /// ShowRateInfo sets.
        /// </summary>
        private void CloseInfoPanel()
        {
            Base.infoRate = null;
            Base.isInfoRegime = false;
            selectedCurrency.Rc.Title.Background = Base.orange;
            xSelectedCurrencyContainer.Visibility = Visibility.Collapsed;
            lstCurrency.xCurrencyThumbContaier.Height = 560;
        }


        /// <summary>
        /// Only Return triggers a save. The null sender and arguments are fine, because SaveNewRate
        /// does not read them.
        /// </summary>
        private void MaybeSaveNewRate(Object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                SaveNewRate(null, null);
            }
        }


        /// <summary>
        /// Builds a manual rate from the entry fields using the invariant culture, so '.' is the
        /// decimal separator ("12.5" gives 12.5). ForeignQty must be a whole number. Text that
        /// cannot be parsed makes Convert throw a FormatException.
        /// </summary>
        private void SaveNewRate(Object sender, MouseButtonEventArgs e)
        {
            CurrencyRates newRate = new CurrencyRates
            {
                IsManual = true,
                CurrencyForeignID = selectedCurrency.foreignID,
                CurrencyBaseID = selectedCurrency.baseID,
                BaseQty = Convert.ToDecimal(selectedCurrency.xManualBaseQty.Text, CultureInfo.InvariantCulture),
                ForeignQty = Convert.ToInt32(selectedCurrency.xManualForeignQty.Text, CultureInfo.InvariantCulture),
            };

            // With no manual date picked, the rate is stored for today at midnight.
            if(!selectedCurrency.xManualDate.SelectedDate.HasValue)
            {
                newRate.EventDate = Convert.ToDateTime(DateTime.Now.ToShortDateString());
            }
            else
            {      
                newRate.EventDate = selectedCurrency.xManualDate.SelectedDate.Value.Date;
            }
            
            // Any existing rate for the same pair and day is deleted and submitted before the
            // insert, which keeps at most one rate per pair per date. DeleteExistRate's Single
            // lookup depends on that.
            newRate.ID = Guid.NewGuid();
            CurrencyRates rateForDelete = Database.context.CurrencyRates.FirstOrDefault(s => s.CurrencyBaseID == selectedCurrency.baseID &&
                                                                                                s.CurrencyForeignID == selectedCurrency.foreignID &&
                                                                                                s.EventDate == newRate.EventDate);

            if (rateForDelete != null)
            {
                Database.context.CurrencyRates.DeleteOnSubmit(rateForDelete);
                Database.context.SubmitChanges();
            }

            Database.context.CurrencyRates.InsertOnSubmit(newRate);
            Database.context.SubmitChanges();

            // Refreshes the panel's history first, then the tiles for the date shown in the list,
            // which can differ from the manual date.
            FillGridAndChart();
            fillListOfCurrency(requestCountryProgram, Convert.ToDateTime(lstCurrency.xRatesDate.SelectedDate.Value.ToShortDateString()));
        }

        /// <summary>
        /// Finds the grid row by comparing its EventDate text with the manual date as a short date
        /// string, so both sides use the current culture's short date format.
        /// </summary>
        private void DeleteExistRate(Object sender, MouseButtonEventArgs e)
        {
            SelectedCurrency rowForDelete = new SelectedCurrency();
            foreach (SelectedCurrency item in selectedCurrency.xRatesGrid.Items)
            {
                if (item.EventDate == selectedCurrency.xManualDate.SelectedDate.Value.ToShortDateString())
                {
                    rowForDelete = (item as SelectedCurrency);
                    break;
                }
            }

            if (rowForDelete != null)
            {
                // A row with both IDs empty is skipped, so nothing is deleted when no row matches.
                if (rowForDelete.baseID != Guid.Empty || rowForDelete.foreignID != Guid.Empty)
                {
                    // EventDate is parsed back from its text. Single throws unless exactly one
                    // stored rate matches.
                    Database.context.CurrencyRates.DeleteOnSubmit(Database.context.CurrencyRates.Single(s => s.CurrencyBaseID == rowForDelete.baseID &&
                                                                                                                    s.CurrencyForeignID == rowForDelete.foreignID &&
                                                                                                                    s.EventDate == Convert.ToDateTime(rowForDelete.EventDate)));

                    Database.context.SubmitChanges();

                    FillGridAndChart();
                }
            }
            // The tiles are refilled whether or not a rate was deleted.
            fillListOfCurrency(requestCountryProgram, Convert.ToDateTime(lstCurrency.xRatesDate.SelectedDate.Value.ToShortDateString()));
        }


        /// <summary>
        /// Runs the query twice, so the grid and the chart each get their own list for the current
        /// pair.
        /// </summary>
        private void FillGridAndChart()
        {
            selectedCurrency.xRatesGrid.ItemsSource = SQLWorker.GetSelectedCurrencyList(selectedCurrency.baseID, selectedCurrency.foreignID);
            selectedCurrency.xRatesChart.RefreshGraphic(SQLWorker.GetSelectedCurrencyList(selectedCurrency.baseID, selectedCurrency.foreignID));
        }


        /// <summary>
        /// The comma is replaced with a dot so SaveNewRate's invariant parse reads the value back.
        /// For example, 12,5 shown under a comma culture becomes "12.5".
        /// </summary>
        private void SelectedCurrencyGridRowChanged(Object sender, SelectionChangedEventArgs e)
        {

            if (selectedCurrency.xRatesGrid.SelectedItem != null)
            {
                var allow = selectedCurrency.xRatesGrid.SelectedItem as SelectedCurrency;
                selectedCurrency.xManualDate.SelectedDate = Convert.ToDateTime(allow.EventDate);
                selectedCurrency.xManualBaseQty.Text = allow.BaseQty.ToString().Replace(',', '.');
                selectedCurrency.xManualForeignQty.Text = allow.ForeignQty.ToString().Replace(',', '.');
            }
        }
        /// <summary>
        /// Nothing is refreshed while the picker is cleared to no date.
        /// </summary>
        private void xRatesDate_SelectedDateChanged(Object sender, SelectionChangedEventArgs e)
        {
            // Nothing is refreshed while the picker is cleared to no date.
            if (!lstCurrency.xRatesDate.SelectedDate.HasValue)
                return;
            // The full selected value is kept in Base.selectedDate, while the refill uses the date
            // with its time removed.
            Base.selectedDate = lstCurrency.xRatesDate.SelectedDate.Value;
            fillListOfCurrency(requestCountryProgram, Convert.ToDateTime(lstCurrency.xRatesDate.SelectedDate.Value.ToShortDateString()));
            lstCurrency.xSelectedDate.Text = "Выбранная дата: " + Base.selectedDate.ToShortDateString();
            lstCurrency.xUpdateRates.ToolTip = "Обновить курсы валют на " + Base.selectedDate.ToShortDateString();
        }


        /// <summary>
        /// Downloads rates for the picked date on a background thread. It uses BeginInvoke on the
        /// Asynch delegate, so the UI stays responsive while the preloader covers it.
        /// </summary>
        void xUpdateRates_MouseDown(Object sender, MouseButtonEventArgs e)
        {
            CloseInfoPanel();

                if (lstCurrency.xRatesDate.SelectedDate.HasValue)
                {

                    // The download date is captured before the work starts. The refill in the
                    // finally block reads the picker again when it runs.
                    var date = Convert.ToDateTime(lstCurrency.xRatesDate.SelectedDate.Value.ToShortDateString());
                    xMainContainer.Children.Add(_preloader);

                    new Asynch(() =>
                               {
                                   try
                                   {
                                       WebWorker.SaveFromWeb(date, proxy, requestCountryProgram);
                                   }
                                   catch (Exception ex)
                                   {
                                       // UI elements can only be touched on their own thread, so
                                       // the error message is sent back through the window's
                                       // dispatcher.
                                       this.xMainWindow.Dispatcher.BeginInvoke(new Asynch(() =>
                                           {
                                               ShowException(ex.Message);
                                           }), new object[0]);
                                   }
                                   finally
                                   {
                                       // Runs after success or failure alike, so the preloader is
                                       // always removed and the list is refilled on the UI thread.
                                       this.xMainWindow.Dispatcher.BeginInvoke(new Asynch(() =>
                                                                               {
                                                                                   fillListOfCurrency(requestCountryProgram, Convert.ToDateTime(lstCurrency.xRatesDate.SelectedDate.Value.ToShortDateString()));
                                                                                   xMainContainer.Children.Remove(_preloader);
                                                                               }), new object[0]);
                                   }
                               }).BeginInvoke(null, null);


                }


        }
        public void ShowException(string exMessage)
        {
            MessageBox.Show(exMessage, "Ошибка", MessageBoxButton.OK);
        }

        /// <summary>
        /// Rebuilds every tile for one date. It loads all currencies ordered by OrderView, all
        /// rates and all value names into memory, then matches them with LINQ to Objects. The base
        /// currency is the Currencies row whose Alpha3 equals the country program's enum name, and
        /// Single throws if there is not exactly one.
        /// </summary>
        public void fillListOfCurrency(CurrencyExtension.IRequestCountryProgram requestCountryProgram, DateTime date)
        {
            CurrencyExtension.CountryProgram currentValue = requestCountryProgram.GetCountryProgram();
            string baseCurrency = Enum.GetName(typeof(CurrencyExtension.CountryProgram), currentValue);

            Base.writeToFile("Зашли в заполнение валют");
            // The wait cursor stays on until the end of the fill.
            Mouse.OverrideCursor = Cursors.Wait;


            xContainter.Children.Clear();
            lstCurrency.xCurrencyThumbContaier.Items.Clear();

            List<Currencies> localizeCurrencyList = Database.context.Currencies.OrderBy(s => s.OrderView).ToList();
            List<CurrencyRates> localizeRatesList = Database.context.CurrencyRates.ToList();

            List<CurrencyValues> localizeValuesList = Database.context.CurrencyValues.ToList();
            //Для выборки по курсу  - тек страна.
            Guid localizeBaseGuid = Database.context.Currencies.Single(s => s.Alpha3 == baseCurrency).ID;

            CurrencyRates prev = new CurrencyRates();
            CurrencyRates last = new CurrencyRates();

            lstRatesControl.Clear();
            foreach (Currencies currency in localizeCurrencyList)
            {
                RateControl rate = new RateControl(currency);
                rate.xCurrencyAlpha3.Text = currency.Alpha3;
                rate.xCurrencyAlpha3.ToolTip = currency.Alpha3;

                // Only a rate dated exactly on the given day fills the tile. Without one, the tile
                // shows no quantities or change.
                CurrencyRates currencyRate = localizeRatesList.FirstOrDefault(s => s.CurrencyForeignID == currency.ID &&
                                                                                s.CurrencyBaseID == localizeBaseGuid &&
                                                                                s.EventDate == date);

                rate.xCurrencyBase.Text = baseCurrency;
                rate.xCurrencyBase.ToolTip = baseCurrency;

                // First throws if the currency has no CurrencyValues row.
                rate.xCurrencyValueName.Text = localizeValuesList.First(s => s.OwnerID == currency.ID).Name;
                // Looks up the value row by the name just shown and takes its OwnerID as the
                // foreign currency key.
                rate.foreignGuid = localizeValuesList.FirstOrDefault(s => s.Name == rate.xCurrencyValueName.Text).OwnerID.Value;

                rate.baseGuid = localizeBaseGuid;

                if (currencyRate != null)
                {

                    rate.xCurrencyForeignQty.Text = currencyRate.ForeignQty.ToString();
                    rate.xCurrencyBaseQty.Text = currencyRate.BaseQty.ToString();

                    rate.xCurrencyEventDate.Text = currencyRate.EventDate.ToShortDateString();
                    // The manual marker shows only for rates entered by hand.
                    if (currencyRate.IsManual)
                    {
                        rate.xCurrencyIsManual.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        rate.xCurrencyIsManual.Visibility = Visibility.Collapsed;
                    }

                    // Reset per currency so values from the previous tile are not carried over.
                    last = new CurrencyRates();
                    prev = new CurrencyRates();

                    // Keeps the two latest dates up to the given day. For example, rates from the
                    // 1st (10.0), 3rd (10.5) and 2nd (10.2) are scanned in that order for the 3rd.
                    // The 1st becomes last; then the 3rd moves the 1st to prev and becomes last;
                    // then the 2nd is not later than last but is later than prev, so it replaces
                    // prev. The change is 10.5 - 10.2 = 0.3, shown with the up arrow in green.
                    foreach (CurrencyRates cr in localizeRatesList.Where(s => s.CurrencyBaseID == currencyRate.CurrencyBaseID &&
                                                                            s.CurrencyForeignID == currencyRate.CurrencyForeignID &&
                                                                            s.EventDate <= date))
                    {
                        if (cr.EventDate > last.EventDate)
                        {
                            prev = last;
                            last = cr;
                        }
                        else if (cr.EventDate > prev.EventDate)
                        {
                            prev = cr;
                        }
                    }

                    rate.xCurrencyChange.Text = (last.BaseQty - prev.BaseQty).ToString();

                    if ((last.BaseQty - prev.BaseQty) > 0)
                    {
                        rate.xCurrencyArrow.Source = bmpUp;
                        rate.xCurrencyChange.Foreground = greenCustomColor;
                    }
                    else if ((last.BaseQty - prev.BaseQty) < 0)
                    {
                        rate.xCurrencyArrow.Source = bmpDown;
                        rate.xCurrencyChange.Foreground = redCustomColor;
                    }
                    else
                    {
                        // No change shows no arrow, and the foreground is left as it is.
                        rate.xCurrencyArrow.Source = null;
                    }


                }


                // Clicking the name or the info icon toggles the detail panel for this tile.
                rate.xCurrencyValueName.MouseDown += (Object o, MouseButtonEventArgs e) =>
                {

                    ShowRateInfo(rate);

                };

                rate.xRatesInfo.MouseDown += (Object o, MouseButtonEventArgs e) =>
                {

                    ShowRateInfo(rate);
                };


                // Closing a tile removes it from the view, marks its currency disabled and saves
                // that at once. The tile stays in lstRatesControl, so the editor can show it
                // again.
                rate.xCloseBtn.MouseDown += (Object o, MouseButtonEventArgs e) =>
                {

                    rate.ClickEvent(o, e);
                    lstCurrency.xCurrencyThumbContaier.Items.Remove(rate);
                    rate.Currency.IsEnabled = false;
                    Database.context.SubmitChanges();
                };

                lstRatesControl.Add(rate);
                Base.writeToFile("Заполнили очередную");
            }

            // Tiles are added only after all are built, in OrderView order.
            foreach (RateControl rc in lstRatesControl)
            {
                lstCurrency.xCurrencyThumbContaier.Items.Add(rc);
            }

            // The container was cleared at the start, so the list is added back exactly once.
            xContainter.Children.Add(lstCurrency);

            Base.writeToFile("Заполнили все");

            Mouse.OverrideCursor = null;

            Base.writeToFile("Вышли из заполнения");
        }


        /// <summary>
        /// Toggles the detail panel. Clicking the tile that is already open closes the panel. Any
        /// other tile takes over the panel, and the previous tile's title returns to orange.
        /// </summary>
        public void ShowRateInfo(RateControl rate)
        {
            //Сбросить фоллбэк
            if (Base.infoRate != null)
            {
                Base.infoRate.Title.Background = Base.orange;
            }
            //Если уже открытая панелька
            if (Base.infoRate == rate)
            {
                CloseInfoPanel();
                return;
            }

            
            Mouse.OverrideCursor = Cursors.Wait;
            Base.infoRate = rate;
            Base.isInfoRegime = true;

            rate.Title.Background = Base.blue;
            xSelectedCurrencyContainer.Children.Clear();

            // These defaults hold only when the pair has no history. Otherwise, setting
            // SelectedIndex to 0 below fires SelectionChanged, and SelectedCurrencyGridRowChanged
            // overwrites them with the first row.
            selectedCurrency.xManualBaseQty.Text = "0";
            selectedCurrency.xManualForeignQty.Text = "1";
            selectedCurrency.xManualDate.SelectedDate = DateTime.Now;
            selectedCurrency.Rc = rate;
            selectedCurrency.xTitle.Text = rate.xCurrencyAlpha3.Text + " / " + rate.xCurrencyValueName.Text;
            selectedCurrency.xRatesGrid.DataContext = new SelectedCurrency();

            // These IDs must be set before the grid is filled, so later saves and deletes target
            // this pair.
            selectedCurrency.foreignID = rate.foreignGuid;
            selectedCurrency.baseID = rate.baseGuid;

            selectedCurrency.xRatesGrid.ItemsSource = SQLWorker.GetSelectedCurrencyList(rate.baseGuid, rate.foreignGuid);
            selectedCurrency.xRatesGrid.SelectedIndex = 0;
            selectedCurrency.xRatesGrid.Focus();
			selectedCurrency.xRatesChart.RefreshGraphic(SQLWorker.GetSelectedCurrencyList(rate.baseGuid, rate.foreignGuid));
            
            xSelectedCurrencyContainer.Children.Add(selectedCurrency);
            xSelectedCurrencyContainer.Visibility = Visibility.Visible;
            Mouse.OverrideCursor = null;
            // The list shrinks to make room for the panel and scrolls so the opened tile stays
            // visible.
            lstCurrency.xCurrencyThumbContaier.Height = 240;
            lstCurrency.xCurrencyThumbContaier.ScrollIntoView(rate);
             
        }

        /// <summary>
        /// Depth-first search of the visual tree that returns the first ScrollViewer found,
        /// including o itself, or null if there is none.
        /// </summary>
        public static DependencyObject GetScrollViewer(DependencyObject o)
        {
            if (o is ScrollViewer)
            { return o; }

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(o); i++)
            {
                var child = VisualTreeHelper.GetChild(o, i);

                var result = GetScrollViewer(child);
                if (result == null)
                {
                    continue;
                }
                else
                {
                    return result;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns from settings to the list and shows again the two buttons that OpenSettings hid.
        /// </summary>
        private void xBackToCurrency_MouseDown(Object sender, MouseButtonEventArgs e)
        {
            xContainter.Children.Clear();
            xContainter.Children.Add(lstCurrency);
            SettingsApp.Visibility = Visibility.Visible;
            RatesEditor.Visibility = Visibility.Visible;
        }

        
        private void winMove(object sender, MouseEventArgs e)
        {
        }
        private void OpenSettings(Object sender, MouseButtonEventArgs e)
        {
            // The as cast gives null if slot 0 holds something other than the list.
            lstCurrency = xContainter.Children[0] as ListOfCurrency;
            settings.xContainter.Children.Clear();
            settings.xContainter.Children.Add(settings.nettworkSettings);


            SettingsApp.Visibility = Visibility.Collapsed;
            RatesEditor.Visibility = Visibility.Collapsed;
            xContainter.Children.Clear();
            xContainter.Children.Add(settings);           
        }

        /// <summary>
        /// Hover highlight for label buttons, and the sender must be a Label. ImageDef restores
        /// grey on leave.
        /// </summary>
        private void ImageBlur(Object sender, MouseEventArgs e)
        {
            Label t = sender as Label;
            t.Background = Base.blue;
        }

        private void ImageDef(Object sender, MouseEventArgs e)
        {
            Label t = sender as Label;
            t.Background = Base.grey;
        }

        /// <summary>
        /// Enters editor mode. Removing a freshly created delegate works because delegates to the
        /// same method and target compare equal, so the next RatesEditor click calls
        /// CloseRateEditor.
        /// </summary>
        private void OpenRateEditor(Object sender, MouseButtonEventArgs e)
        {
            CloseInfoPanel();
            Mouse.OverrideCursor = Cursors.Wait;
            RatesEditor.MouseDown -= new MouseButtonEventHandler(OpenRateEditor);
            RatesEditor.MouseDown += new MouseButtonEventHandler(CloseRateEditor);

            lstCurrency.xRatesDate.Visibility = Visibility.Collapsed;
            lstCurrency.xUpdateRates.Visibility = Visibility.Collapsed;
            lstCurrency.xSearchIcon.Visibility = Visibility.Visible;
            lstCurrency.xSearch.Visibility = Visibility.Visible;
            lstCurrency.xBackIcon.Visibility = Visibility.Visible;

            // The back icon leaves editor mode the same way the RatesEditor button does.
            lstCurrency.xBackIcon.MouseDown += (object object_, MouseButtonEventArgs event_) =>
            {
                CloseRateEditor(null, null);
            };

            Base.isEditorRegime = true;
            lstCurrency.xCurrencyThumbContaier.Items.Clear();
            RatesEditor.Content = "Сохранить список валют";
            RatesEditManual.Visibility = Visibility.Collapsed;

            // All tiles are listed, including disabled ones, which show greyed out and without a
            // close button.
            foreach (RateControl rc in lstRatesControl.OrderBy(s => s.Currency.OrderView))
            {
                lstCurrency.xCurrencyThumbContaier.Items.Add(rc);
                rc.EditRate.Visibility = Visibility.Visible;

                if (rc.Currency.IsEnabled == false)
                {
                    rc.xCurrencyValueName.Foreground = Base.darkGrey;
                    rc.Title.Background = Base.grey;
                    rc.xCloseBtn.Visibility = Visibility.Collapsed;
                    rc.Visibility = Visibility.Visible;
                }
                else
                {
                    rc.Title.Background = Base.orange;
                }
            }

            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Leaves editor mode and undoes OpenRateEditor's visibility changes. It swaps the handler
        /// back and lists only enabled currencies, in OrderView order.
        /// </summary>
        private void CloseRateEditor(Object sender, MouseButtonEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Wait;
            lstCurrency.xRatesDate.Visibility = Visibility.Visible;
            lstCurrency.xUpdateRates.Visibility = Visibility.Visible;
            lstCurrency.xSearchIcon.Visibility = Visibility.Collapsed;
            lstCurrency.xSearch.Visibility = Visibility.Collapsed;
            lstCurrency.xBackIcon.Visibility = Visibility.Collapsed;
            Base.isEditorRegime = false;

            lstCurrency.xCurrencyThumbContaier.Items.Clear();
            RatesEditor.Content = "Настроить список валют";
            RatesEditManual.Visibility = Visibility.Visible;
            RatesEditor.MouseDown += new MouseButtonEventHandler(OpenRateEditor);
            RatesEditor.MouseDown -= new MouseButtonEventHandler(CloseRateEditor);

            foreach (RateControl rc in lstRatesControl.OrderBy(s => s.Currency.OrderView))
            {
                if (rc.Currency.IsEnabled == true)
                {
                    lstCurrency.xCurrencyThumbContaier.Items.Add(rc);
                }
                rc.EditRate.Visibility = Visibility.Collapsed;
                if (rc.Currency.IsEnabled == false)
                {
                    rc.Visibility = Visibility.Collapsed;
                }
                else
                {
                    rc.xCloseBtn.Visibility = Visibility.Visible;
                }
            }

            // Saves any IsEnabled changes made on the tiles while the editor was open.
            Database.context.SubmitChanges();
            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Walks the logical Parent chain up to the hosting Window. It returns null when the
        /// control is not inside a Window, and the dialog then has no owner.
        /// </summary>
        private System.Windows.Window GetOwnerWindow()
        {
            for (var parent = this as FrameworkElement; parent != null; parent = parent.Parent as FrameworkElement)
            {
                if (parent is System.Windows.Window)
                    return (System.Windows.Window)parent;
            }
            return null;
        }

        private void RatesEditManual_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Falls back to today when no date is picked; the refill after the dialog uses the
            // same date.
            DateTime selectedDate = lstCurrency.xRatesDate.SelectedDate.HasValue ? lstCurrency.xRatesDate.SelectedDate.Value.Date : DateTime.Today.Date;

            // The dialog gets the same enum-name base currency that fillListOfCurrency uses.
            CurrencyExtension.CountryProgram currentValue = requestCountryProgram.GetCountryProgram();
            string countryName = Enum.GetName(typeof(CurrencyExtension.CountryProgram), currentValue);
            
            var ratesWindow = new ManualEditRatesWindow(countryName, selectedDate) { Owner = GetOwnerWindow() };
            // The list is refilled only when the dialog returns true.
            if (ratesWindow.ShowDialog() == true)
            {
                CloseInfoPanel();
                fillListOfCurrency(requestCountryProgram, selectedDate);
            }
        }

        /// <summary>
        /// Parameterless delegate, used both for background BeginInvoke and for dispatcher calls
        /// back to the UI thread.
        /// </summary>
        private delegate void Asynch();
    }
}
