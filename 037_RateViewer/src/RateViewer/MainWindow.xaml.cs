/*
 * Collects direction, goods code, date and a history flag into one InputData object through
 * control bindings, checks them, and renders a goods report as HTML in the embedded browser, which
 * can then be printed or saved as a .doc file. The goods code tree for the picker dialog is loaded
 * lazily from TnvedService and reused until the chosen date changes. SetParam must run after
 * construction and before a report is built, since it puts the country code into the same data
 * object. Every service call takes its connection from CreateConnection, which prefers the
 * command-line value over the UDL file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Shell;
using DevExpress.Xpf.Core;
using GoodsInfo;
using GoodsInfo.Domain;
using GoodsInfo.Helpers;
using GoodsInfo.ProductInfo;

using Microsoft.Win32;

using Path = System.IO.Path;

namespace RateViewer
{
    public partial class MainWindow
    {
        #region Private fields

        /// <summary>
        /// The two entries feed the direction editor's item list; their Direction values are what
        /// the binding writes into data.
        /// </summary>
        readonly List<DirectionView> directions;
        /// <summary>
        /// Sole binding source for the inputs, so handlers read user input from here rather than
        /// from the controls.
        /// </summary>
        readonly InputData data;
        /// <summary>
        /// Last rendered report, kept so the export writes exactly the markup shown; it stays null
        /// until a report has been built.
        /// </summary>
        string html;
        /// <summary>
        /// Full code tree loaded for cachedDate; tnved10 is its Is10 subset and is rebuilt together
        /// with it.
        /// </summary>
        List<TnvedTree> tnvedTree;
        List<TnvedTree> tnved10 ;

        /// <summary>
        /// Starts as default(DateTime); the first click still loads because tnvedTree is null then.
        /// </summary>
        DateTime cachedDate;

        #endregion

        public MainWindow()
        {
            InitializeComponent();

            // In the designer the method returns here, so data and directions stay null.
            if (DesignerProperties.GetIsInDesignMode(this)) return;
            data = new InputData
                   {
                       Direction = GtdDirectionEnum.Import,
                       Date = DateTime.Today
                   };

            directions = new List<DirectionView>
                         {
                             new DirectionView
                             {
                                 Direction = GtdDirectionEnum.Import,
                                 Name = "Ввоз"
                             },
                             new DirectionView
                             {
                                 Direction = GtdDirectionEnum.Export,
                                 Name = "Вывоз"
                             }
                         };
            eDirection.ItemsSource = directions;
            // Each binding names an InputData property by string, so renaming one breaks the link
            // without a compile error.
            eDirection.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, new System.Windows.Data.Binding("Direction") { Source = data });
            eTnved.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, new System.Windows.Data.Binding("Tnved") { Source = data });
            eDate.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, new System.Windows.Data.Binding("Date") { Source = data });
            chShowHistory.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, new System.Windows.Data.Binding("IsShowHistory") { Source = data });
           
            eDirection.Focus();
        }

        #region Methods

        internal void SetParam(string countryCodeLat2)
        {
            data.CodeLat2 = countryCodeLat2;
        }

        string CreateConnection()
        {
            if(!string.IsNullOrEmpty(App.ConnectionString)) return App.ConnectionString;
            
            string connection;
            connection = ConnectionHelper.GetConnectionStr("default.udl", "GoodsInfo");
            return connection;
        }

        #endregion

        #region Events

        private void bTnved_Click(object sender, RoutedEventArgs e)
        {
             // With no date entered, the tree for today is used.
             DateTime date = data.Date.HasValue ? data.Date.Value : DateTime.Today;
            // A tree loaded for one date is reused while the date stays the same; picking another
            // date clears it and forces a reload below.
            if(cachedDate != date)
            {
                tnvedTree = null;
            }

            if(tnvedTree == null)
            {
                var tnvedService = new TnvedService(CreateConnection());
                tnvedTree = tnvedService.GetTnvedTree(date);
                cachedDate = date;
                tnved10 = new List<TnvedTree>(tnvedTree.Where(tnvd => tnvd.Is10));
            }
            // The wait cursor spans only the dialog construction and is reset before ShowDialog.
            Cursor = Cursors.Wait;
            SprDlg.TnvedWindow tnved;
            try
            {
                tnved = new SprDlg.TnvedWindow(tnvedTree, tnved10) { Owner = Helpers.WindowHelper.GetWindow(this) };
                if(eTnved.Text != null && eTnved.Text.Trim().Length > 0)
                    tnved.SelectedTnvedCode = eTnved.Text;
            }
            finally
            {
                Cursor = Cursors.Arrow;
            }
            // ShowDialog returns a nullable bool; only an explicit true copies the chosen code
            // into data, and the binding then updates eTnved.
            if(tnved.ShowDialog() == true)
            {
                data.Tnved = tnved.SelectedTnvedCode;
            }
        }

        void ShowProductInfo()
        {
            // Checks run in order: code entered, date entered, date not before 2011, code present
            // in the directory; the first failure warns, focuses the offending control and stops.
            if (data.Tnved == null || data.Tnved.Trim().Length == 0)
            {
                DXMessageBox.Show(Helpers.WindowHelper.GetWindow(this), "Введите код ТНВЭД.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                eTnved.Focus();
                return;
            }

            if (data.Date == null || data.Date == DateTime.MinValue)
            {
                DXMessageBox.Show(Helpers.WindowHelper.GetWindow(this), "Введите дату.", "Внимание!", MessageBoxButton.OK,MessageBoxImage.Warning);
                eDate.Focus();
                return;
            }

            if (data.Date < new DateTime(2011, 1, 1))
            {
                DXMessageBox.Show(Helpers.WindowHelper.GetWindow(this), "Данные за период до 01.01.2011 отсутствуют.", "Внимание!", MessageBoxButton.OK,MessageBoxImage.Warning);
                eDate.Focus();
                return;
            }

            var connection = CreateConnection();
            var service = new TnvedService(connection);
            // Existence is checked against the database for the chosen date, so a code valid on
            // one date can be rejected on another.
            if (!service.IsCodeExist(data.Tnved, data.Date.Value))
            {
                DXMessageBox.Show(Helpers.WindowHelper.GetWindow(this), "Код ТНВЭД отсутствует в справочнике.", "Внимание!", MessageBoxButton.OK,MessageBoxImage.Warning);
                eTnved.Focus();
                return;
            }

            // The browser, export and print controls appear only once every check has passed.
            webBrowser.Visibility = Visibility.Visible;
            bExportWord.Visibility = Visibility.Visible;
            bPrint.Visibility = Visibility.Visible;
            webBrowser.Focus();
            
            // These fields fill the report header and are set on the shared data before the HTML
            // is built.
            data.TnvedName = service.GetNameByCode(data.Tnved, data.Date.Value);
            data.AppName = "RateViewer";
            data.AppVer = GetVersion();
            data.SpravVer = service.GetDBVersion();

            var options = new ProductInfoViewOptions
                          {
                              Title = "Ставки по товару",
                              ShowCountryOnInputData = false,
                              ShowSbor = true,
                              ShowMeras = false,
                              ShowRates = true,
                          };
            // The result is stored in html so the export button saves the same content.
            html = ProductInfoBuilder.GetHTML(connection, data, options);
            webBrowser.NavigateToString(html);
        }

        private static string GetVersion()
        {
            try
            {
                string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RateViewer.exe");
                if (File.Exists(file))
                {
                    string version = System.Diagnostics.FileVersionInfo.GetVersionInfo(file).FileVersion;
                    version = version.Replace(",", ".");
                    version = version.Replace(" ", "");
                    int index = version.LastIndexOf('.');
                    if (index > -1)
                    {
                        version = version.Remove(index);
                    }
                    return version;
                }
                else
                    return "";
            }
            catch
            {
                return "";
            }
        }

        private void bShowProductInfo_Click(object sender, RoutedEventArgs e)
        {
            ShowProductInfo();
        }

        private void eTnved_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Typed text whose first character is not a digit is swallowed, so keyboard input to
            // the code field stays numeric.
            if (e.Text != null && e.Text.Length > 0 && !Char.IsDigit(e.Text[0]))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Runs the Print command on the browser's MSHTML document with the print dialog shown; it
        /// relies on a report having been loaded first.
        /// </summary>
        private void bPrint_Click(object sender, RoutedEventArgs e)
        {
            (webBrowser.Document as mshtml.IHTMLDocument2).execCommand("Print", true, (short)4);
        }

        private void bExportWord_Click(object sender, RoutedEventArgs e)
        {
            // The suggested name comes from GetProductInfoFileName.
            var dialog = new SaveFileDialog {Filter = "*.doc|*.doc", FileName = GetProductInfoFileName(data) };
            if (dialog.ShowDialog() == true)
            {
                Cursor = Cursors.Wait;
                try
                {
                    // The HTML is written as UTF-8 text under a .doc name and then opened with the
                    // shell's default program for that file type.
                    File.WriteAllText(dialog.FileName, html, System.Text.Encoding.UTF8);
                    System.Diagnostics.Process.Start(dialog.FileName);
                }
                finally
                {
                    Cursor = Cursors.Arrow;
                }
            }
        }

        static string GetProductInfoFileName(InputData data)
        {
            // Produces "Справка по товару - " plus a yyyyMMdd_HHmmss timestamp, with the code
            // added in parentheses when one is entered.
            return data == null || data.Tnved == null || data.Tnved.Trim().Length == 0 ? 
                string.Format("Справка по товару - {0}", DateTime.Now.ToString("yyyyMMdd_HHmmss")) : 
                string.Format("Справка по товару - {0} - ({1})", DateTime.Now.ToString("yyyyMMdd_HHmmss"), data.Tnved);
        }

        private void ControlKeyDown(object sender, KeyEventArgs e)
        {
	        // Key handling for the input controls is passed on to FocusHelper.
	        Helpers.FocusHelper.KeyDown(sender, e);
        }

        #endregion
    }

    
}
