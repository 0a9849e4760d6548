/*
 * User control where the user enters direction, TNVED code, date and product name, then views the
 * goods-help HTML from CatalogsService in an embedded browser and can save it as a PDF. The
 * constructor creates the InputData instance kept for the control's lifetime and binds the editors
 * to it, so handlers read input from that object rather than from the editors. ShowProductInfo
 * validates the code and date, resolves the code in the TNVED dictionary, then fetches and shows
 * the HTML. The print button appears only after a successful fetch. Browser navigations that carry
 * a Uri are cancelled, and only http, https and mailto ones are handed to the system.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using CommonControl;
using System.Windows;
using System.ComponentModel;
using System.Windows.Input;
using System.Diagnostics;
using HtmlAgilityPack;
using BrokerDataClasses;
using BrokerDataClasses.Spr;
using BrokerDataClasses.Service;
using CommonLib;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors;
using Microsoft.Win32;
using MessageBox = System.Windows.MessageBox;

namespace Broker
{
    /// <summary>
    /// Interaction logic for ucProductIfo.xaml
    /// </summary>
    public partial class ucProductInfo : UserControl
    {
        /// <summary>
        /// Source of all four editor bindings and of every query parameter; Data exposes the same
        /// instance, so a host can read it or Assign values into it.
        /// </summary>
        private readonly InputData data;
        /// <summary>
        /// Pairs of direction value and the caption shown in eDirection.
        /// </summary>
        private readonly List<Tuple<GoodsHelpDirection, string>> directions;
        private string html;
        public EventHandler TnvedClick;

        public ucProductInfo()
        {
            InitializeComponent();
            // In the designer the rest is skipped, leaving data and directions null.
            if (DesignerProperties.GetIsInDesignMode(this)) return;

            data = new InputData
            {
                Direction = GoodsHelpDirection.In,
                Date = DateTime.Today
            };
            // Falls back to a fixed version string when ShortVERSION returns null.
            data.AppVer = BrokerDataClasses.AppData.ShortVERSION() ?? "1.9.0";
            data.AppName = AppData.AppName;
            data.CodeLat2 = "KZ";
            directions = new List<Tuple<GoodsHelpDirection, string>>
            {
                new Tuple<GoodsHelpDirection, string>(GoodsHelpDirection.In, "Ввоз"),
                new Tuple<GoodsHelpDirection, string>(GoodsHelpDirection.Out, "Вывоз")
            };
            eDirection.ItemsSource = directions;
            // Each binding names data as its Source, so it works regardless of the control's
            // DataContext.
            var binding = new System.Windows.Data.Binding("Direction") { Source = data };
            eDirection.SetBinding(BaseEdit.EditValueProperty, binding);
            binding = new System.Windows.Data.Binding("Tnved") { Source = data };
            eTnved.SetBinding(BaseEdit.EditValueProperty, binding);
            binding = new System.Windows.Data.Binding("Date") { Source = data };
            eDate.SetBinding(DateEditor.EditValueProperty, binding);
            binding = new System.Windows.Data.Binding("ProductName") { Source = data };
            eName.SetBinding(BaseEdit.EditValueProperty, binding);
            eDirection.Focus();
        }

        public InputData Data => data;

        private void bTnved_Click(object sender, RoutedEventArgs e)
        {
            Cursor = Cursors.Wait;
            try
            {
                var window = Window.GetWindow(this);
                if (window is SprDlg.dlgTnvedTree)
                {
                    var dlg = (SprDlg.dlgTnvedTree)window;
                    if (dlg != null)
                    {
                        // переключение на страницу с деревом тнвэд
                        if (!string.IsNullOrEmpty(eTnved.Text))
                            dlg.dXTabControl1.SelectedItem = dlg.pageTnvedTree;
                        else // страница с информацией о коде ТНВЭД
                            dlg.dXTabControl1.SelectedItem = dlg.pageTnvedInfo;
                    }
                }
                else
                {
                    // Outside that dialog the dictionary is opened for today's date. A picked
                    // sprTnvedTree record writes its Code into data, and the binding pushes it
                    // into eTnved; a null or other-typed result leaves the code unchanged.
                    var td = (sprTnved)AppData.Dictionarys.GetDictionary(7, DateTime.Today);
                    var tn = td.ExecAndGetRec(null) as sprTnvedTree;
                    if (tn != null) data.Tnved = tn.Code;
                }
            }
            finally
            {
                Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// async void: callers cannot await it or catch its exceptions, and control returns to them
        /// at the first await while the request runs. With isShowMsg false, failures produce no
        /// message and only request errors are logged.
        /// </summary>
        public async void ShowProductInfo(bool isShowMsg = true)
        {
            // The previous result is hidden first, so a failed validation or request leaves no
            // stale page or print button visible.
            webBrowser.Visibility = Visibility.Collapsed;
            bPrint.Visibility = Visibility.Collapsed;

            // The code must be exactly 10 characters after trimming. For example, " 1234567890 "
            // passes, while "123456789" or null stops here before any request or timing log.
            if (data.Tnved == null || data.Tnved.Trim().Length != 10) // проверка кода ТНВЭД
            {
                if (isShowMsg)
                {
                    DXMessageBox.Show(Window.GetWindow(this), "Введите код ТНВЭД.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                    eTnved.Focus();
                }
                return;
            }

            // DateTime.MinValue is treated like an empty date.
            if (data.Date == null || data.Date == DateTime.MinValue)
            {
                if (isShowMsg) { MessageBox.Show(Window.GetWindow(this), "Введите дату.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning); eDate.Focus(); }
                return;
            }

            // проверка наличия кода в справочнике
            var tnved = ((sprTnved)AppData.Dictionarys.GetDictionary(7, data.Date.Value)).GetTnvedRecByCode(data.Tnved, false);
            // The lookup uses the dictionary for data.Date, so a code present on another date but
            // not on this one is rejected.
            if (tnved == null)
            {
                if (isShowMsg)
                {
                    DXMessageBox.Show(Window.GetWindow(this), "Код ТНВЭД отсутствует в справочнике.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                    eTnved.Focus();
                }
                return;
            }

            // Получение наименования тнвэд
            data.TnvedName = tnved.Name;

            gridLoading.Visibility = Visibility.Visible;

            // Timing starts only after validation and is logged in finally whether the request
            // succeeds or throws.
            var productInfoStopwatch = Stopwatch.StartNew();
            try
            {
                ICatalogsService service = new CatalogsService();
                // The last argument is the negation of IsShowHistory.
                html = await service.GetGoodsHelp(data.Direction, data.Tnved, data.Date ?? DateTime.Today, !data.IsShowHistory);
                gridLoading.Visibility = Visibility.Collapsed;
                webBrowser.Visibility = Visibility.Visible;
                bPrint.Visibility = Visibility.Visible;

                webBrowser.Focus();
                // NavigateToString renders the HTML without a URL; links clicked in it go through
                // webBrowser_Navigating.
                webBrowser.NavigateToString(html);
                // The metric is counted only after the page has been handed to the browser.
                CommonLib.Services.Metrics.Inc("product_info");
            }
            catch (Exception ex)
            {
                // On failure only the loading panel is hidden; the browser and print button stay
                // collapsed and the error is logged and, with isShowMsg, shown to the user.
                gridLoading.Visibility = Visibility.Collapsed;
                BrokerDataClasses.Service.GTDService.Logger.GetLogger().LogText($"PRODUCT_INFO_ERROR={ex.Message}");
                if (isShowMsg) DXMessageBox.Show(Window.GetWindow(this), ex.Message, "Внимание!", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                productInfoStopwatch.Stop();
                BrokerDataClasses.Service.GTDService.Logger.GetLogger().LogText($"PRODUCT_INFO_MS={productInfoStopwatch.ElapsedMilliseconds}");
            }
        }

        private void bShowProductInfo_Click(object sender, RoutedEventArgs e)
        {
            ShowProductInfo();
        }

        private void eTnved_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Only the first character of each input event is tested, and char.IsDigit accepts any
            // Unicode decimal digit, not just 0–9.
            if (!char.IsDigit(e.Text.ToCharArray()[0])) e.Handled = true;
        }

        private async void bPrint_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new SaveFileDialog
            {
                Filter = "*.pdf|*.pdf",
                FileName = GetProductInfoFileName(data)
            };
            if (dlg.ShowDialog() == true)
            {
                Cursor = Cursors.Wait;
                try
                {
                    ICatalogsService service = new CatalogsService();
                    // The PDF parameters are read from data at click time, so inputs edited after
                    // the last ShowProductInfo are used, not those of the page on screen.
                    await service.DownloadGetGoodsHelpPdf(data.Direction, data.Tnved, data.Date ?? DateTime.Today, !data.IsShowHistory, dlg.FileName);
                    // Opens the saved file with its associated program.
                    Process.Start(dlg.FileName);
                }
                catch (NotSupportedException ex)
                {
                    // Only NotSupportedException is reported here, as an information message.
                    MessageBox.Show(Window.GetWindow(this), ex.Message, "Внимание", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                finally
                {
                    Cursor = Cursors.Arrow;
                }
            }
        }
        private void ControlKeyDown(object sender, KeyEventArgs e)
        {
            KeyDownHandler(sender, e);
        }

        private void webBrowser_LoadCompleted(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
        }

        private void eTnved_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Enter moves focus on only with a full 10-character code; otherwise it opens the
                // TNVED picker, whose handler ignores the null sender and arguments.
                if (eTnved.Text != null && eTnved.Text.Trim().Length == 10) KeyDownHandler(sender, e);
                else bTnved_Click(null, null);
            }
        }

        public static void KeyDownHandler(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Modifiers must equal Shift exactly, so Shift+Enter moves back while
                // Ctrl+Shift+Enter moves forward like plain Enter.
                if (e.KeyboardDevice.Modifiers == ModifierKeys.Shift) ((UIElement)e.OriginalSource).MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                else ((UIElement)e.OriginalSource).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                // Marking the event handled stops later routed handlers from acting on this Enter.
                e.Handled = true;
            }
        }

        public static string GetProductInfoFileName(InputData data)
        {
            // For example, a code of 1234567890 gives "Справка по товару - yyyyMMdd_HHmmss -
            // (1234567890)" with the current local time filled in. A null, empty or blank code
            // drops the bracketed part, and a non-blank code is inserted untrimmed.
            if (data == null || data.Tnved == null || data.Tnved.Trim().Length == 0) return $"Справка по товару - {DateTime.Now.ToString("yyyyMMdd_HHmmss")}";
            return $"Справка по товару - {DateTime.Now.ToString("yyyyMMdd_HHmmss")} - ({data.Tnved})";
        }

        private void webBrowser_Navigating(object sender, System.Windows.Navigation.NavigatingCancelEventArgs e)
        {
            var uri = e.Uri;
            // A navigation with no Uri is not cancelled and proceeds in the browser.
            if (uri == null) return;
            if (!uri.IsAbsoluteUri)
            {
                e.Cancel = true;
                MessageBox.Show($"Попытка открыть не-абсолютную ссылку ({uri}) заблокирована в целях безопасности.", "Внимание!");
                return;
            }
            // Every absolute navigation is cancelled in the browser; permitted ones are opened by
            // the system instead.
            e.Cancel = true;
            if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps && uri.Scheme != Uri.UriSchemeMailto)
            {
                MessageBox.Show($"Попытка открыть ссылку ({uri}) заблокирована в целях безопасности.", "Внимание!");
                return;
            }
            // Process.Start with a URL opens it in the system's default handler for its scheme.
            Process.Start(uri.AbsoluteUri);
        }
    }
}
