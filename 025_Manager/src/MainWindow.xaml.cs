/*
 * Runs the application's start window. The constructor reads the build type from the database,
 * loads and refreshes the license keys, and shuts the application down when no usable key remains.
 * On load the window shows currency rates and update history, prompts for backups and starts
 * background services. The declaration, transit, statement and other editors are each held in one
 * field: created on first request, reused while open, and reset to null by their Closed handlers.
 * Toolbar buttons, DocumentDispatcher requests and a cross-process file listener all go through
 * those fields. Closing is refused while editors, a backup or a catalog sync are active; the
 * Closed handler sends one-time metrics and shuts the application down.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Navigation;
using System.Windows.Threading;
using System.Xml;
using STS.Info;
using BrokerDataClasses;
using BrokerDataClasses.Service;
using CommonLib;
using CommonLib.Notifications;
using Broker;
using Broker.Common;
using Cat.Desktop.SDK.Services;
using static Cat.Sync.SQLite.SDK.Models.SQLiteBatchResponse;
using CommonLib.Controls;
using Core;
using MahApps.Metro.Controls;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ProxySettingsProvider;
using Sector.Account;
using Sector.Core;
using Services = CommonLib.Services;
using TorlaTor = CommonLib.TorlaTor;

namespace Manager
{
    public partial class MainWindow : NotifiableWindow
    {        
        /// <summary>
        /// One field per editor window, where null means the editor is not open. A button, a
        /// dispatcher request or an incoming file sets the field, and the window's Closed handler
        /// resets it. Window_Closing checks some of these fields to decide whether closing must be
        /// refused.
        /// </summary>
        private Broker.Statement.StatementWindow StatementWindow;
        private Broker.MainWindow GTDWindow;
        private Transit.MainWindow TransitWindow;
        private Broker.StatementDT.StatementDTWindow StatementDTWindow;
        private MDP.MainWindow MDPForm;
        private TransportDecl.MainWindow TransportWindow;
        private SprEditor.MainWindow SprForm;
        private Broker.sprUslPrice SprUPForm;
        private Broker.ReportDlg reportWindows;
        private CashBlock.MainWindow ActWindow;
		private Broker.ExpresDT.MainWindow ExpresDTForm;
        /// <summary>
        /// Set in MainWindow_Loaded once the currency refresh has started. The listener thread
        /// spins on it, so a file received early is not opened before the main window has loaded.
        /// </summary>
        private bool isshown;
		/// <summary>
		/// Every path passed at start or received from another process, including an empty string
		/// when the app starts without a file. DelGTMFile deletes the non-empty entries when the
		/// window closes.
		/// </summary>
		private List<string> FilesGTM = new List<string>();
        /// <summary>
        /// Path passed at start. MainWindow_Loaded opens it once and then clears it to an empty
        /// string.
        /// </summary>
        private string FileFromGtm = "";
        private readonly DispatcherTimer _dispatcherTimerTnved = new DispatcherTimer();
        private System.Threading.Timer catSyncTimer;
        /// <summary>
        /// Makes the license-stop reaction in ActiveKey_LicenseDataChanged run once per stop. An
        /// active license resets it, so a later stop is handled again.
        /// </summary>
        private bool isLicenseStopHandled = false;
        /// <summary>
        /// Named auto-reset event created by the listener task. Each signal on it makes the loop
        /// read one message through PipesHelper.GetMsg.
        /// </summary>
        private EventWaitHandle wh;
        /// <summary>
        /// Volatile because the listener task reads it on another thread. The Closed handler sets
        /// it, and the loop notices within one 10-second wait.
        /// </summary>
        public volatile bool isstop;
        private Thread _t;
        private object fHelpObject;
        /// <summary>
        /// Static, so it is visible without a window instance. Window_Closing refuses to close
        /// while it is true and uses an open BackupProgressWindow as the owner of its warning.
        /// </summary>
        public static bool IsProcessCreateBackup;
        private PromoExpertVedWindow promoWindow;

        /// <summary>
        /// Startup order matters here. The connection string must be set before any query, and the
        /// logger is initialized before keys are read. Each failure path shows a message, calls
        /// Shutdown and returns before InitializeComponent, so in those cases no controls exist.
        /// fileFromGtm is an optional document path; registryKeyFromLauncher may be null.
        /// </summary>
        public MainWindow(string fileFromGtm, bool isStartingFromLauncher, string registryKeyFromLauncher, string connectionString)
        {
            MSSQLUtils.InitConnectionString(connectionString);

            try
            {
                // Reads the build type of program 1. No row (null) counts as production; otherwise
                // any value above zero does, so 1 and 2 both set isProd and only 0 leaves it
                // false. Any error, including a non-int value failing the cast, is swallowed and
                // leaves the defaults in place.
                using (SqlCommand c = AppData.Connection.CreateCommand())
                {
                    c.CommandText = "SELECT TOP 1 [BuildType] FROM [Updater].[Programs] WHERE [ProgID] = 1";
                    var val = c.ExecuteScalar();
                    Urls.isProd = val == null || (int)val > 0;
                    // Only 0, 1 and 2 map to a build type; any other value keeps whatever
                    // AppData.BuildType already held.
                    if (val != null && val is int)
                    {
                        switch ((int) val)
                        {
                            case 0:
                                AppData.BuildType = BuildType.Local;
                                break;
                            case 1:
                                AppData.BuildType = BuildType.Test;
                                break;
                            case 2:
                                AppData.BuildType = BuildType.Dev;
                                break;
                        }
                    }
                }
            }
            catch {}

            // The cloud URL from the environment is used only for a non-production Local build
            // where App.IsSector() is true. Trailing slashes are trimmed, so a value ending in
            // "/api/" is stored ending in "/api".
            string v365Override = Environment.GetEnvironmentVariable("STS_VED365_CLOUD_URL");
            if (!string.IsNullOrWhiteSpace(v365Override) && !Urls.isProd &&
                AppData.BuildType == BuildType.Local && App.IsSector())
                Urls.Ved365CloudApiOverride = v365Override.TrimEnd('/');

            // hash receives the license keys. error keeps the message of any exception thrown
            // while loading them, and a non-empty value aborts startup below.
            List<KeyInfo> hash = new List<KeyInfo>();
            string error = null;
            bool needStartVirtualKey = false;
            KeyInfo vKey = null;
            try
            {
	            LoggerFactory.Initialize(new BrokerDataClasses.BdkLoggerConfiguration());

                hash = LicContext.GetKeys();

                // Each key's license is refreshed in its own try block, so a failing key is only
                // logged and neither stops the other keys nor aborts startup.
                foreach (var key in hash)
                {
                    try
                    {
                        key.UpdateLicense();
                    }
                    catch(Exception e)
                    {
                        GTDService.Logger.GetLogger().LogException(e);
                    }
                }

                // A Virtual workplace key that fails to load is handled by what else is present.
                // If no key has type Normal, needStartVirtualKey is set and the key stays. If a
                // Normal key exists, the virtual key is removed and startup continues with the
                // rest.
                vKey = hash.FirstOrDefault(a => a.Key.WorkplaceType == WorkplaceType.Virtual);
                if (vKey != null)
                {
                    if (!LicContext.LoadVirtualKey(vKey))
                    {
                        if (!hash.Any(x => x.Key.WorkplaceType == WorkplaceType.Normal))
                        {
                            needStartVirtualKey = true;
                        }
                        else
                        {
                            hash.Remove(vKey);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                error = e.Message;
                GTDService.Logger.GetLogger().LogException(e);
            }
            
            // Startup ends here if loading threw or no key is left. Both paths show a modal
            // message, request shutdown and return before the window's controls are built.
            if (!String.IsNullOrEmpty(error))
            {                
                MessageWindow win = new MessageWindow();
                win.txtMessage.Text = error;
                win.ShowDialog();
                Application.Current.Shutdown();
                return;
            }
            
            if (hash.Count == 0)
            {
                MessageWindow win = new MessageWindow();
                win.txtMessage.Text = "Ключ не найден.";
                win.ShowDialog();
                Application.Current.Shutdown();
                return;
            }
            
            // Tag = true marks a pending virtual-key start. Window_Activated consumes Tag only
            // when it holds an UpdateFailureType, so this bool is left untouched there.
            if (needStartVirtualKey)
            {
                Tag = true;
            }

            // The start-up path is recorded twice: in FileFromGtm so MainWindow_Loaded opens it,
            // and in FilesGTM so it is deleted on close. An empty path is recorded too, but
            // DelGTMFile skips it.
            FileFromGtm = fileFromGtm;
            FilesGTM.Add(fileFromGtm);

            Loaded += MainWindow_Loaded;

            // On close, key monitoring stops and the one-time database and SQL Server metrics are
            // sent when their DB_PROPERTY markers are missing. isstop ends the listener loop, and
            // Shutdown ends the application even if other windows remain open.
            Closed += delegate
                        {
                            HaspKeyMonitorService.Stop();
                            if ( IsNeedSendDatabaseMetrics() )
                            {
                            	SendDatabaseMetrics();
                            }
                            if ( IsNeedSendSqlServerUserInfo() )
                            {
                            	SendSqlServerUserInfo();
                            }
                            isstop = true;
                            Application.Current.Shutdown();
                        };
            InitializeComponent();
            AppData.IsStartingFromLauncher = isStartingFromLauncher;
            AppData.RegistryKeyFromLauncher = registryKeyFromLauncher;

            AppData.SetKeys(hash);

            // Keeps the part of the launcher key after the first "Sector\", which is 7 characters
            // long and matched case-insensitively. For example, "Software\SECTOR\Main" gives
            // "Main". Without the marker, InstanceRegistry is left unchanged.
            if(registryKeyFromLauncher != null)
            {
            	int r = registryKeyFromLauncher.IndexOf(@"Sector\", StringComparison.CurrentCultureIgnoreCase);
	            if(r != -1)
	            	AppData.InstanceRegistry = registryKeyFromLauncher.Remove(0, r+7);
            }

            // One-time database change guarded by the changever136 marker in DB_PROPERTY. The
            // first run inserts the marker and deletes five Properties rows in one batch, so later
            // starts find a count of 1 and skip it. This query is outside any try block, so a
            // database error propagates out of the constructor.
            SqlCommand comm = new SqlCommand { Connection = AppData.Connection, CommandText = "SELECT count(*) FROM [DB_PROPERTY] WHERE [Name]='changever136'" };
            int res = (int)comm.ExecuteScalar();
            if (res == 0)
            {
                comm.CommandText = "INSERT [DB_PROPERTY]([Name],[Value]) VALUES('changever136', '1')\r\n" +
                                   "DELETE [dbo].[Properties] where [PropertyId] in (106,99,111,110,109)";
                comm.ExecuteNonQuery();
            }

            // These handlers let other modules ask the main window for an editor and its data.
            // Each handler reuses the editor already held or opens a new one.
            DocumentDispatcher.OpenTransit += DocumentDispatcher_OpenTransit;
            DocumentDispatcher.OpenMDP += DocumentDispatcher_OpenMDP;
            DocumentDispatcher.OpenDT += DocumentDispatcher_OpenDT;
            DocumentDispatcher.OpenStatementDt += DocumentDispatcher_OpenStatementDt;

            // Started before the window is shown. The listener waits for isshown before touching
            // any window.
            InitListenerSecondsApp();

            // Registers the save-object types found in the assembly that defines GTD. A failure is
            // ignored and startup continues.
            try
            {
                SaveObjectTypeFactory.Load(new[] { typeof(GTD).Assembly });
            }
            catch(Exception)
            {
            }

            // Every navigation in the update-history browser passes through InfoBoxWeb_Navigating,
            // so links open outside the control. The handler is detached again in Window_Closing.
            InfoBox_web.Navigating += new NavigatingCancelEventHandler(InfoBoxWeb_Navigating);
        }

        /// <summary>
        /// Any navigation with a Uri is cancelled inside the embedded browser. Only http, https and
        /// mailto targets are handed to the shell, which opens them in the default handler. Any
        /// other scheme, and any failure to start the shell, shows the same error box. Events with
        /// a null Uri pass through unchanged.
        /// </summary>
        private void InfoBoxWeb_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            if (e.Uri != null)
            {
                e.Cancel = true;
                if (!IsWebLink(e.Uri))
                {
                    MessageBox.Show("Не удалось перейти по ссылке", "Ошибка", MessageBoxButton.OK);
                    return;
                }

                string url = e.Uri.AbsoluteUri;
                try
                {
                    ProcessStartInfo sInfo = new ProcessStartInfo(url)
                    {
                        UseShellExecute = true
                    };
                    Process.Start(sInfo);
                }
                catch (Exception)
                {
                    MessageBox.Show("Не удалось перейти по ссылке", "Ошибка", MessageBoxButton.OK);
                }
            }
        }

        /// <summary>
        /// True only for an absolute Uri whose scheme is http, https or mailto, compared
        /// case-insensitively. A relative Uri or a file: link returns false.
        /// </summary>
        private static bool IsWebLink(Uri uri)
        {
            return uri.IsAbsoluteUri &&
                   (string.Equals(uri.Scheme, Uri.UriSchemeHttp, StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(uri.Scheme, Uri.UriSchemeHttps, StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(uri.Scheme, Uri.UriSchemeMailto, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Answers a request for a goods declaration. An editor with data is reused; with
        /// CloseandNew, a declaration whose Status is not 2 is saved first, then a new one is
        /// started. Otherwise, including an open editor without data, bDT_Click runs with a null
        /// sender (no click metric) and a new declaration is created. Both paths return the
        /// editor's Data, register its events and set the wait cursor, which this method does not
        /// reset.
        /// </summary>
        private void DocumentDispatcher_OpenDT(OpenDTEventArgs e)
        {
            if (GTDWindow != null && GTDWindow.Data != null)
            {
                e.Status = OpenStatus.Success;
                if (e.CloseandNew)
                {
                    if(GTDWindow.Data.Status != 2)
                        GTDWindow.Data.Save();

                    GTDWindow.NewGtd(false);
                }
                e.Gtd = GTDWindow.Data;
                GTDWindow.RegistrEvent();
                Mouse.OverrideCursor = Cursors.Wait;
            }
            else
            {
                bDT_Click(null, null);
                GTDWindow.NewGtd(false);
                e.Gtd = GTDWindow.Data;
                Mouse.OverrideCursor = Cursors.Wait;
                GTDWindow.RegistrEvent();
                e.Status = OpenStatus.New;
            }
        }

        /// <summary>
        /// Runs on the first activation. When the license is stopped, the controls go read-only and
        /// one of three messages is chosen. An unset StopDate means no license. A lease with a
        /// BeginDate shows that date. Otherwise StopDate is shown, formatted dd.MM.yyyy.
        /// </summary>
        public void RefreshLicenseInfo()
        {
            if (AppData.ActiveKey.IsLicenseStop)
            {
                SetReadOnly();

                if (AppData.ActiveKey.StopDate == DateTime.MinValue)
                {
                    MessageBox.Show(this, "Нет лицензии. Работа с документами и справочниками невозможна, ДТ доступны для чтения. Проверьте продление лицензии.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }

                if (AppData.ActiveKey.BeginDate != DateTime.MinValue && AppData.ActiveKey.Profile.LicenseType == LicenseType.Lease)
                {
                    MessageBox.Show(this, string.Format("Срок лицензии истек {0}. Работа с документами и справочниками невозможна, ДТ доступны для чтения. Проверьте продление лицензии.", AppData.ActiveKey.BeginDate.ToString("dd.MM.yyyy")), "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }
                
                MessageBox.Show(this, string.Format("Срок лицензии истек {0}. Работа с документами и справочниками невозможна, ДТ доступны для чтения. Проверьте продление лицензии.", AppData.ActiveKey.StopDate.ToString("dd.MM.yyyy")), "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        /// <summary>
        /// Disables exactly these twelve controls; every other control on the window stays enabled.
        /// </summary>
        private void SetReadOnly()
        {
            bnews.IsEnabled = false;
            bTransit.IsEnabled = false;
            linkTnvedAPU.IsEnabled = false;
            bTransportDecl.IsEnabled = false;
            bZayavlenie.IsEnabled = false;
            btn34.IsEnabled = false;
            bOptions.IsEnabled = false;
            bCheckUpdate.IsEnabled = false;
            button2.IsEnabled = false;
            btn3.IsEnabled = false;
            bStatementDT.IsEnabled = false;
            bExpresDT.IsEnabled = false;
        }

        /// <summary>
        /// Runs a long-lived background loop that waits up to 10 seconds at a time on the named
        /// event. On each signal it reads one path, and if the file exists it queues the open to
        /// the UI thread. Routing is by name: a path containing "StatementDT" goes to the statement
        /// editor, "GTM_ExpressDT" to the express editor, anything else to the declaration editor.
        /// Timeouts only serve to re-check isstop.
        /// </summary>
        private void InitListenerSecondsApp()
        {
            Task.Factory.StartNew(() =>
            {
                // Because the event is named, another process that opens the same name gets the
                // same kernel event. With auto-reset, each Set releases one WaitOne and is
                // consumed by it.
                if (wh == null)
                    wh = new EventWaitHandle(false, EventResetMode.AutoReset, @"Sector.Sector-ts.Mayak_openfileGTM");

                while (!isstop)
                {
                    if (wh.WaitOne(10000))
                    {
                        string filename = PipesHelper.GetMsg();
                        if (!String.IsNullOrEmpty(filename))
                        {
                            if (File.Exists(filename))
                            {
                                // Blocks only this background thread, never the UI thread, until
                                // MainWindow_Loaded sets isshown.
                                while (!isshown)
                                    Thread.Sleep(100);

                                Dispatcher.BeginInvoke((Action)(() =>
                                {   
                                    // Recorded before the editor opens, so DelGTMFile deletes the
                                    // file on close even if opening it fails.
                                    FilesGTM.Add(filename);
                                    // The checks are ordered substring matches, so a path
                                    // containing both markers goes to the statement editor. An
                                    // editor that is already open receives the file through its
                                    // own dispatcher; a new editor gets it through its
                                    // constructor.
                                    if (filename != null && filename.IndexOf("StatementDT") > -1)
                                    {
                                        if (StatementDTWindow == null)
                                        {
                                            StatementDTWindow = new Broker.StatementDT.StatementDTWindow(filename);
                                            StatementDTWindow.Closed += StatementDTWindow_Closed;
                                        }
                                        else
                                        {   
                                            StatementDTWindow.Dispatcher.BeginInvoke((Action)(() => StatementDTWindow.OpenFileFromGTM_timed(filename)));
                                        }

                                        StatementDTWindow.Show();
                                        StatementDTWindow.Activate();
                                    }
                                    else if (filename != null && filename.IndexOf("GTM_ExpressDT") > -1)
                                    {
                                        if (ExpresDTForm == null)
                                        {
                                          ExpresDTForm = new Broker.ExpresDT.MainWindow(filename);
                                          ExpresDTForm.Closed += ExpresDTForm_Closed;
                                        }
                                        else
                                            ExpresDTForm.Dispatcher.BeginInvoke((Action) (() => ExpresDTForm.OpenFileFromGTM_timed(filename)));

                                        ExpresDTForm.Show();
                                        ExpresDTForm.Activate();
                                    }
                                    else
                                    {
                                        if (GTDWindow == null)
                                        {
                                            GTDWindow = new Broker.MainWindow(filename);
                                            GTDWindow.Closed += GTDWindow_Closed;
                                        }
                                        else
                                        {
                                            GTDWindow.Dispatcher.BeginInvoke((Action)(() => GTDWindow.OpenFileFromGTM_timed(filename)));
                                        }

                                        GTDWindow.Show();
                                        GTDWindow.Activate();
                                    }
                                }));
                            }
                        }
                    }
                    else
                    {
                        if (isstop)
                            return;
                    }
                }
            }, TaskCreationOptions.LongRunning);
        }
        
        /// <summary>
        /// Clearing the field lets the next request create a fresh express editor.
        /// </summary>
        private void ExpresDTForm_Closed(object sender, EventArgs e)
        {
          ExpresDTForm = null;
        }

        void CurrencyList_CurrencyFormClosed(object sender, EventArgs e)
        {
            RefreshCurrencyRates();
        }

        /// <summary>
        /// Stores the program version in the current user's row. MainWindow_Loaded compares it on
        /// the next start to pick the first tab.
        /// </summary>
        private void SetUserVersion(string version)
        {
            SqlCommand comm = new SqlCommand();
            comm.Connection = AppData.Connection;
            comm.CommandText = "update [users] set [version] = @Version where [ID] = @ID";
            comm.Parameters.AddWithValue("@Version", version);
            comm.Parameters.AddWithValue("@ID", AppData.UserID);
            comm.ExecuteNonQuery();
        }

        /// <summary>
        /// Returns the stored version for AppData.UserID. Returns an empty string when the row is
        /// missing or the column is NULL, so any real version differs from it.
        /// </summary>
        private string GetUserVersion()
        {
            SqlCommand comm = new SqlCommand();
            comm.Connection = AppData.Connection;
            comm.CommandText = "select version  from [users]  where [ID] = @ID";
            comm.Parameters.AddWithValue("@ID", AppData.UserID);
            using (SqlDataReader reader = comm.ExecuteReader())
            {
                if (reader.Read() && reader["version"] != DBNull.Value)
                    return (string)reader["version"];

                return "";
            }
        }
     
        /// <summary>
        /// Builds catalog-update history items from the local SQLite catalog database, one item per
        /// date. With catalog sync off it returns an empty list without opening the database. The
        /// query keeps rows from the 20 most recent distinct dates and excludes internal entries,
        /// so the number of days is limited but the number of rows is not.
        /// </summary>
        public static async Task<List<HistoryInfo>> GetCatalogsUpdatesHistory()
        {
            if (!AppData.IsCatSyncEnabled()) return new List<HistoryInfo>();
            

            var catalogsHistory = new List<CatalogHistoryInfo>();
            using (var connection = new System.Data.SQLite.SQLiteConnection(AppData.CatalogsConnectionString))
            {
                await connection.OpenAsync();

                using (var command = connection.CreateCommand())
                {
                    command.CommandText = @"
SELECT c.Name, ch.Description, date(ch.HistoryDate) as HistoryDate, ch.CNT as Version
FROM (
        SELECT date(HistoryDate) as HistoryDate FROM Settings_CatalogsHistory GROUP BY date(HistoryDate) ORDER BY date(HistoryDate) DESC LIMIT 20 
    ) topDates
    JOIN Settings_CatalogsHistory ch ON date(ch.HistoryDate) = topDates.HistoryDate
    JOIN Settings_Catalogs c ON c.ID = ch.CatalogsID
WHERE ch.IsInternal = 0
ORDER BY ch.HistoryDate DESC";
                    command.CommandTimeout = 300;

                    using (var reader = await command.ExecuteReaderAsync())
                        while (await reader.ReadAsync())
                        {
                            // SQLite date() yields yyyy-MM-dd text, which is parsed with the
                            // invariant culture. CNT becomes the version, and a NULL description
                            // stays null.
                            var item = new CatalogHistoryInfo
                            {
                                Name = reader.GetString(0),
                                Description = reader.IsDBNull(1) ? null : reader.GetString(1),
                                HistoryDate = DateTime.ParseExact(reader.GetString(2), @"yyyy-MM-dd", CultureInfo.InvariantCulture),
                                Version = reader.GetInt32(3)
                            };
                        
                            // For the entry whose version is 586, the stored description is
                            // replaced by fixed text before it is displayed.
                            if (item?.Version == 586)
                            {
                                item.Description = @"Постановлением Правительства Республики Казахстан от 31 декабря 2025 года № 1203 утвержден перечень лекарственных средств в рамках ГОБМП и ОМС, а также для лечения орфанных и социально значимых заболеваний, импорт которых освобождается от НДС. Документ вступил в силу 1 января 2026г.";
                            }

                            catalogsHistory.Add(item);
                        }
                }
            }

            // byDate maps each date to its catalogs, ordered by name. For example, two rows for
            // one catalog on one date, with versions 12 and 13 and descriptions "a\nb" and "c",
            // give one heading showing version 13 followed by the list items a, b and c.
            var result = new List<HistoryInfo>(20);
            
            var byDate = catalogsHistory
                .GroupBy(p => p.HistoryDate)
                .ToDictionary(k => k.Key, v => v.GroupBy(p => p.Name).ToDictionary(k2 => k2.Key, v2 => v2).OrderBy(p => p.Key));
            foreach (var item in byDate)
            {
                var sb = new StringBuilder();

                // Each line of a description becomes one list item. Empty lines are dropped, and a
                // null description adds nothing under its heading.
                sb.Append("<ul><div>");
                foreach (var entry in item.Value)
                {
                    sb.Append($"<div><b>{entry.Key} (версия {entry.Value.Max(p => p.Version)})</b><br /></div>");
                    sb.Append($"<div><ul>");
                    foreach (var h in entry.Value)
                    {
                        foreach (var s in (h.Description ?? "").Split(new [] { "\n" }, StringSplitOptions.RemoveEmptyEntries))
                        {
                            sb.Append($"<li>{s}</li>");
                        }
                    }

                    sb.Append("</ul></div>");
                }
                sb.Append("</div></ul>");
                
                // pDate uses dd.MM.yyyy because GetUpdatesHistoryHTML parses it back with that
                // exact format when sorting.
                result.Add(new HistoryInfo
                {
                    isCatalogsSynchronization = true,
                    pDate = item.Key.ToString("dd.MM.yyyy"),
                    desc = sb.ToString()
                });
            }
            
            return result;
        }

        /// <summary>
        /// Fetches program release entries as JSON through the user's configured proxy and merges
        /// them with the catalog history. Returns an HTML page with the 20 newest items. A
        /// non-success status throws from EnsureSuccessStatusCode and no page is returned;
        /// NewNewsMethod then drops the exception and keeps the previous content.
        /// </summary>
        public async Task<string> GetUpdatesHistoryHTML()
        {
            StringBuilder sb = new StringBuilder("");
            sb.AppendLine("<html><head><meta http-equiv='Content-Type' content='text/html;charset=UTF-8'></head><body bgcolor =\"#B1CEF3\">");

            ProxySettings prs = new ProxySettings();
            prs.LoadSettings();

            IWebProxy proxy = prs.GetProxy();

            using (var httpClientHandler = new HttpClientHandler { Proxy = proxy, UseProxy = true })
            using (HttpClient client = new HttpClient(httpClientHandler))
            {
                HttpResponseMessage response = await client.GetAsync(Urls.UpdateApiHistoryUrl);
                response.EnsureSuccessStatusCode();

                string jsonContent = await response.Content.ReadAsStringAsync();
                
                // Keeps only entries whose state is PUBLISHED (case-insensitive) and whose
                // publicDate parses in the current culture; all others are skipped silently. A
                // missing entries array yields no releases, and the catalog history is still
                // added.
                JObject responseData = JObject.Parse(jsonContent);
                JArray entries = responseData["entries"] as JArray;
                var historyItems = new List<HistoryInfo>();
                
                if (entries != null)
                {
	                foreach (var entry in entries)
	                {
		                var state = entry?["state"]?.ToString();
		                if (string.Equals(state, "PUBLISHED", StringComparison.OrdinalIgnoreCase))
		                {
			                var publicDateStr = entry?["publicDate"]?.ToString();
			                if (DateTime.TryParse(publicDateStr, out var date))
			                {
				                historyItems.Add(new HistoryInfo
				                {
					                ver = entry?["version"]?.ToString(),
					                pDate = date.ToString("dd.MM.yyyy"),
					                desc = entry?["description"]?.ToString() ?? "",
					                isCatalogsSynchronization = false,
				                });
			                }
		                }
	                }
                }
                
                var genericHistory = await GetCatalogsUpdatesHistory();

                // Union drops items that are equal under HistoryInfo's equality. The result is
                // sorted newest first by the dd.MM.yyyy date and cut to 20, so releases and
                // catalog updates share one limit. The sort is stable, so on the same date
                // releases stay ahead of catalog updates.
                foreach (var item in historyItems.Union(genericHistory).OrderByDescending(p => DateTime.ParseExact(p.pDate, @"dd.MM.yyyy", CultureInfo.InvariantCulture)).Take(20))
                {
                    // Catalog items get a fixed heading with the date, and releases show their
                    // version and date. desc is inserted as HTML as received.
                    if (item.isCatalogsSynchronization)
                        sb.AppendLine("<p><b>" + string.Format(@"Обновление справочников от {0}", item.pDate) + "</b>");
                    else
                        sb.AppendLine("<p><b>" + string.Format(@"{0} от {1}", item.ver, item.pDate) + "</b>");
                    sb.AppendLine(item.desc+"</p><br>");
                }
            }

            sb.AppendLine("</body></html>");
            return sb.ToString();
        }

        /// <summary>
        /// Builds the history page on a thread-pool thread, then switches to the web panel and
        /// loads the page on the UI thread through Invoke. Any exception, such as a failed request,
        /// is swallowed, and the panels stay as they were.
        /// </summary>
        private void NewNewsMethod()
        {
            Task.Run(async () =>
            {
                try
                {
                    string html = await GetUpdatesHistoryHTML();

                    // Removes only the exact unquoted text target=_blank. Links then navigate
                    // within InfoBox_web, where InfoBoxWeb_Navigating catches them.
                    html = html.Replace("target=_blank", String.Empty);
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        InfoBox.Visibility = Visibility.Collapsed;
                        WebHystoryStackPanel.Visibility = Visibility.Visible;
                        InfoBox_web.NavigateToString(html);
                    });                   

                }        
                catch (Exception)
                {                  
                }
            });           
        }

        /// <summary>
        /// History source used when IsDBSign2014 is false. It reads dt_versions.xml from the
        /// program folder and renders each child of the root's first child as a grey bold Title
        /// line followed by its Text. A missing file does nothing. A malformed file or missing
        /// attribute is swallowed before the panels are switched.
        /// </summary>
        private void OldNewsMethod()
        {            
            string nameconfig = FileUtils.GetPath() + @"dt_versions.xml";
            if (File.Exists(nameconfig))
            {
                try
                {
                    XmlDocument hh = new XmlDocument();
                    hh.Load(nameconfig);
                    XmlNode n = hh.ChildNodes[0];
                    XmlNode l1 = n.ChildNodes[0];
                    var fd = new FlowDocument();
                    for (int i = 0; i < l1.ChildNodes.Count; i++)
                    {
                        Bold bld = new Bold(new Run(l1.ChildNodes[i].Attributes["Title"].Value + '\n'));
                        Run run = new Run(l1.ChildNodes[i].Attributes["Text"].Value + '\n');
                        var para = new Paragraph();
                        bld.Foreground = Brushes.DimGray;
                        para.Inlines.Add(bld);
                        para.Inlines.Add(run);
                        fd.Blocks.Add(para);
                    }
                    InfoBox.Visibility = Visibility.Visible;
                    WebHystoryStackPanel.Visibility = Visibility.Collapsed;
                    InfoBox.Document = fd;                    
                }        
                catch
                {
                }
            }
        }

        /// <summary>
        /// Runs when the window has loaded. isshown is set only after the currency refresh starts,
        /// which releases any file the listener is holding. An error in the backup checks returns
        /// early. That early return skips the statistics services, the license timer, key
        /// monitoring, catalog sync, the title suffix and opening the start-up file.
        /// </summary>
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
              SetPromoVisibility();
            
            // When a report file was given at start, the report is built synchronously before
            // anything else, and a message confirms it.
            if (!String.IsNullOrEmpty(App.flkReportFile))
            {
                ELFLK fLK = new ELFLK();
                fLK.BuildFLKReport(App.flkReportFile);
                MessageBox.Show("Список ФЛК сформирован.");
            }

            RefreshCurrencyRates();

            isshown = true;

            ClearReservCopies();
            FillInfoDataList();

           
            bUsersMgr.Visibility = CanExeUsersMgr();

            // If the stored user version differs from the current one, including when none is
            // stored, the info tab with the history is shown. The new version is then recorded and
            // the cached latest-version properties are deleted. A matching version opens the
            // documents tab.
            string ver = GetUserVersion();
            if (AppData.VERSION == ver)
            {
                tabDoc.IsSelected = true;
            }
            else
            {
                tabInfo.IsSelected = true;
                SetUserVersion(AppData.VERSION);

                DbProperties.Delete("LatestVersionDate");
                DbProperties.Delete("LatestVersion");
            }

            // Three checks run here. CheckBackupRem uses the last-backup date with flag true and a
            // 30-day limit. CheckBackup(3) runs only when that first check is false.
            // CheckBackup(31) always runs. An exception shows the error and leaves the method.
            bool isbackup = false;
            bool isbackup2 = false;
            bool isbackup3 = false;
            try
            {
                 isbackup = CheckBackupRem();
                 if (!isbackup)
                     isbackup2 = CheckBackup(3);
                 isbackup3 = CheckBackup(31);
            }
            catch (Exception ee)
            {
                MessageBox.Show(this, "Во время проверки резервных копии произошла ошибка: \"" + ee.Message + "\".", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Hand);
                return; 
            }

            // A local server gets interactive prompts, each only while the license is active: the
            // 30-day result opens the backup wizard and the 3-day result offers a backup. On a
            // local server, a true 31-day result alone shows nothing. On a remote server only the
            // 31-day notice is shown.
            if (isbackup || isbackup2 || isbackup3)
            {
                bool isDatasourseLocal = true;
                if (!TorlaTor.Utils.IsLocalDB(AppData.Connection.DataSource))
                {
                    isDatasourseLocal = false;
                }

                if (isDatasourseLocal)
                {
                    if (isbackup && !AppData.ActiveKey.IsLicenseStop)
                    {
                        Window_Master_BackupOnRemovable wmb = new Window_Master_BackupOnRemovable();
                        wmb.Owner = this;
                        wmb.ShowDialog();
                        Focus();
                    }

                    if (isbackup2 && !AppData.ActiveKey.IsLicenseStop)
                    {
                        MessageBoxResult res2 = MessageBox.Show(this, "Резервное копирование базы данных не выполнялось больше 3-х дней. Хотите создать резервную копию сейчас?", "Внимание!", MessageBoxButton.OKCancel, MessageBoxImage.Question);
                        if (res2 == MessageBoxResult.OK)
                            CreateBakup();
                    }
                }
                else
                {
                    if (isbackup3)
                    {
                        MessageBox.Show(this, "Резервное копирование базы данных не производилось более 30 дней.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }                        
                }
            }

            WebStatsService.Start();
            CashBlockMetricsService.Start();

            // Opens the start-up file with the same ordered routing as the listener:
            // "StatementDT", then "GTM_ExpressDT", then the declaration editor. The field is
            // cleared afterwards, so a later Loaded event does not open the file again.
            if (!String.IsNullOrEmpty(FileFromGtm))
            {
                if (FileFromGtm != null && FileFromGtm.IndexOf("StatementDT") > -1)
                {
                    if (StatementDTWindow == null)
                    {
                        StatementDTWindow = new Broker.StatementDT.StatementDTWindow(FileFromGtm);
                        StatementDTWindow.Closed += StatementDTWindow_Closed;
                    }
                    else
                    {
                        StatementDTWindow.Dispatcher.BeginInvoke((Action)(() => StatementDTWindow.OpenFileFromGTM_timed(FileFromGtm)));
                    }

                    StatementDTWindow.Show();
                    StatementDTWindow.Activate();
                }
                else if (FileFromGtm != null && FileFromGtm.IndexOf("GTM_ExpressDT") > -1)
                {
                    if (ExpresDTForm == null)
                    {
                        ExpresDTForm = new Broker.ExpresDT.MainWindow(FileFromGtm);
                        ExpresDTForm.Closed += ExpresDTForm_Closed;
                    }
                    else
                        ExpresDTForm.Dispatcher.BeginInvoke((Action)(() => ExpresDTForm.OpenFileFromGTM_timed(FileFromGtm)));

                    ExpresDTForm.Show();
                    ExpresDTForm.Activate();
                }
                else
                {
                    if (GTDWindow == null)
                    {
                        GTDWindow = new Broker.MainWindow(FileFromGtm);
                        GTDWindow.Closed += GTDWindow_Closed;
                    }
                    else
                    {
                        GTDWindow.Dispatcher.BeginInvoke((Action)(() => GTDWindow.OpenFileFromGTM_timed(FileFromGtm)));
                    }

                    GTDWindow.Show();
                    GTDWindow.Activate();
                }

                FileFromGtm = "";
            }

            // The license events are subscribed before the timer starts, so the timer's first
            // notification already reaches these handlers.
            AppData.ActiveKey.LicenseDataChanged += ActiveKey_LicenseDataChanged;
            AppData.ActiveKey.NeedLoadLiceseData += ActiveKey_NeedLoadLiceseData;
            AppData.ActiveKey.StartLicenseTimer();

            HaspKeyMonitorService.Start(this);
            
            if (AppData.IsCatSyncEnabled())
            {
                CatSyncService.Ref().StartBackgroundSyncTimer();
            }

            // Local builds add the catalog storage to the title: SQLite when catalog sync is on,
            // otherwise SQL Server. The short version follows. Other builds show only the version.
            string ver2 = AppData.ShortVERSION();
            if (AppData.BuildType == BuildType.Local)
            {
                var dbType = AppData.IsCatSyncEnabled() ? "Sqlite" : "Sql Server";
                Title = Title + $@" ({dbType}, версия: {ver2})";
            }
            else
            {
                Title = Title + $@" (версия: {ver2})";
            }

            RegisteredGTDPusher.Start();
        }

        /// <summary>
        /// Saves what the editors hold before the window goes read-only. The declaration editor
        /// first gets ForceSaveOnShutdown, and ForceAutoSaveAll runs only if that returns false or
        /// throws. The transit, MDP and statement editors are each auto-saved in their own try
        /// block, so one failure does not stop the rest. Editors that are not open are skipped by
        /// ?.
        /// </summary>
        private void SaveOpenDocuments()
        {
            bool handled = false;

            try
            {
                handled = GTDWindow != null && GTDWindow.ForceSaveOnShutdown();
            }
            catch {}

            if (!handled)
            {
                try
                {
                    GTDWindow?.ForceAutoSaveAll();
                }
                catch {}
            }

            try
            {
                TransitWindow?.ForceAutoSaveAll();
            }
            catch {}

            try
            {
                MDPForm?.ForceAutoSaveAll();
            }
            catch {}

            try
            {
                StatementDTWindow?.ForceAutoSaveAll();
            }
            catch {}
        }

        private void ComponentDispatcher_ThreadPreprocessMessage(ref System.Windows.Interop.MSG msg, ref bool handled)
        {
        }

        /// <summary>
        /// License events can be raised on another thread. Both handlers marshal to the UI thread
        /// with Invoke at ApplicationIdle, so the raising thread blocks until the UI is idle and
        /// the work has run.
        /// </summary>
        private void ActiveKey_NeedLoadLiceseData(object sender, EventArgs e)
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.ApplicationIdle, new Action(() =>
            {
                AppData.ActiveKey.LoadLicenseData();
            }));
        }

        /// <summary>
        /// Reacts once to a license stop: it saves open documents, disables the controls and shows
        /// the notice. Repeated stop notifications return at the flag check. A notification while
        /// the license is active clears the flag.
        /// </summary>
        private void ActiveKey_LicenseDataChanged(object sender, EventArgs e)
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.ApplicationIdle, new Action(() =>
            {
                if (!AppData.ActiveKey.IsLicenseStop)
                {
                    isLicenseStopHandled = false;
                    return;
                }

                if (isLicenseStopHandled)
                {
                    return;
                }

                isLicenseStopHandled = true;

                SaveOpenDocuments();
                SetReadOnly();

                MessageBox.Show(this, "Срок действия лицензии истёк. Работа с документами и справочниками недоступна, ДТ открываются только для чтения." + Environment.NewLine + Environment.NewLine + "Открытые документы сохранены. Проверьте продление лицензии.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }));
        }

        /// <summary>
        /// On a background thread, deletes .xd3 files in the reserve-copy folder and its subfolders
        /// whose last write is older than the configured number of days. For example, with 10 days,
        /// a file last written 11 days ago has LastWriteTime plus 10 before now and is deleted. A
        /// missing folder, no matching files, or any delete error ends quietly.
        /// </summary>
        private void ClearReservCopies()
        {
            Thread th = new Thread(() =>
            {
                string path = AppData.Properties.SaveProperty.PathToReservCopy;

                int inerval = AppData.Properties.SaveProperty.DaysKeepingofReservCopy;

                DateTime curDate = DateTime.Now;

                try
                {
                    if (!Directory.Exists(path) || !Directory.GetFileSystemEntries(path, @"*.xd3", SearchOption.AllDirectories).Any())
                    {
		                return;
                    }

                    DirectoryInfo info = new DirectoryInfo(path);
                    info.GetFileSystemInfos("*.xd3", SearchOption.AllDirectories)
                        .Where(s => s.Attributes != FileAttributes.Directory && s.LastWriteTime.AddDays(inerval) < curDate)
                        .ToList()
                        .ForEach(s =>
                        {
                            try
                            {
                                s.Delete();
                            }
                            catch
                            {
                            }
                        });
                }
                catch
                {
                }
            }) {IsBackground = true};

            th.Start();
        }

        private void textBox1_TextChanged(object sender, TextChangedEventArgs e)
        {
        }

        /// <summary>
        /// Opens or brings forward the declaration editor. A null sender marks an internal call,
        /// such as from DocumentDispatcher_OpenDT, and is not counted in the metrics. finally
        /// restores the cursor even if the editor's constructor throws.
        /// </summary>
        private void bDT_Click(object sender, RoutedEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                if (sender != null)
                {
                    Services.Metrics.Inc("home_goods_declaration_click");
                }

                if (GTDWindow == null)
                {
                    GTDWindow = new Broker.MainWindow("");
                    GTDWindow.Closed += GTDWindow_Closed;
                }
                
                GTDWindow.Show();
                GTDWindow.Activate();
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }

        }

        /// <summary>
        /// Clearing the field lets the next request create a new editor and tells Window_Closing
        /// that no declaration editor is open.
        /// </summary>
        void GTDWindow_Closed(object sender, EventArgs e)
        {
            GTDWindow = null;
        }

        /// <summary>
        /// Same open-or-activate pattern as bDT_Click, but without a click metric.
        /// DocumentDispatcher_OpenTransit calls it with null arguments.
        /// </summary>
        private void bTransit_Click(object sender, RoutedEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {

                if (TransitWindow == null)
                {
                    TransitWindow = new Transit.MainWindow();
                    TransitWindow.Closed += TransitWindow_Closed;
                }

                TransitWindow.Show();
                TransitWindow.Activate();
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }

        }

        /// <summary>
        /// Transit counterpart of DocumentDispatcher_OpenDT. An open editor with data is reused,
        /// and CreateTransit runs only with CloseandNew; otherwise the editor is opened and a
        /// transit is always created. IsMDP is passed on both paths. Unlike the declaration path,
        /// nothing is saved first and the cursor is not changed.
        /// </summary>
        void DocumentDispatcher_OpenTransit(OpenTransitEventArgs e)
        {
            if (TransitWindow != null && TransitWindow.Data != null)
            {
                e.Status = OpenStatus.Success;
                if (e.CloseandNew)
                {
                    TransitWindow.CreateTransit(e.IsMDP);
                }
                e.Transit = TransitWindow.Data;
                TransitWindow.RegistrEvent();
            }
            else
            {
                bTransit_Click(null, null);
                TransitWindow.CreateTransit(e.IsMDP);
                e.Transit = TransitWindow.Data;
                e.Status = OpenStatus.New;
                TransitWindow.RegistrEvent();
            }

        }

        void TransitWindow_Closed(object sender, EventArgs e)
        {
            TransitWindow = null;
        }

        private void StatementDTWindow_Closed(object sender, EventArgs e)
        {
            StatementDTWindow = null;
        }


        private void ActWindow_Closed(object sender, EventArgs e)
        {
            ActWindow = null;
        }

        private void bClose_Click(object sender, RoutedEventArgs e)
        {
            Close();

        }

        /// <summary>
        /// The checks run in sequence without returning after each. If the info tab is selected,
        /// the documents tab is selected instead and nothing else runs. After that, a running
        /// backup, open editors (unless the key monitor requested shutdown) or a running catalog
        /// sync each set Cancel. Received files are deleted whenever no editors are open, even if
        /// another check cancels the close.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (tabInfo.IsSelected)
            {
                tabDoc.IsSelected = true;
                e.Cancel = true;
                return;
            }

            // When a backup progress window is found it owns the warning, so the message appears
            // over it; otherwise the owner is null.
            if (IsProcessCreateBackup)
            {
                Window win = null;
                foreach (Window winCh in App.Current.Windows)
                {
                    if (winCh.GetType() == typeof(Manager.UpdBackup.BackupProgressWindow))
                    {
                        win = winCh;
                        break;
                    }
                }
                MessageBox.Show(win, "Пожалуйста дождитесь завершения создания резервной копии базы данных.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                e.Cancel = true;
            }

            bool documentsOpen = false;
            if (!HaspKeyMonitorService.IsShutdownRequested)
            {
                // Only the declaration, transit, MDP, transport, catalog-editor and report fields
                // are checked. When HaspKeyMonitorService requests shutdown this check is skipped,
                // so the window can close with editors still open.
                if (GTDWindow != null || TransitWindow != null || MDPForm != null || TransportWindow != null || SprForm != null || reportWindows != null)
                {
                    MessageBox.Show(this, "Для закрытия главного окна, необходимо сначала закрыть открытые документы!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    e.Cancel = true;
                    documentsOpen = true;
                }
            }

            if (!documentsOpen)
            {
                fHelpObject = null;

                DelGTMFile();
            }
            
            // With catalog sync on, an update in progress cancels the close. Otherwise the sync
            // service is destroyed here, before the close is final.
            if (AppData.IsCatSyncEnabled())
            {
                if (AppData.IsCatalogsUpdating)
                {
                    MessageBox.Show(this, "Пожалуйста дождитесь завершения синхронизации справочников.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    e.Cancel = true;

                }
                else
                {
                    CatSyncService.Ref().Destroy();
                }
            }
            InfoBox_web.Navigating -= new NavigatingCancelEventHandler(InfoBoxWeb_Navigating);
        }

		/// <summary>
		/// Deletes each non-empty recorded path. File.Delete does nothing for a missing file, but
		/// any other error propagates into Window_Closing.
		/// </summary>
		private void DelGTMFile()
        {
            foreach (var f in FilesGTM)
            {
                if (!string.IsNullOrEmpty(f))
                {
					   File.Delete(f);
                }
            }
            

        }

        #region OpenMDP

        /// <summary>
        /// Opens the MDP editor through bMDP_Click, which shows its notice first. If the editor
        /// holds no data, a new MDP is created and IsNew is set. OpenMDPGoody runs in both cases.
        /// </summary>
        private void DocumentDispatcher_OpenMDP(OpenMDPEventArgs e)
        {
            bMDP_Click(null, null);

            if (MDPForm.Data == null)
            {
                MDPForm.NewMDP();
                e.IsNew = true;
            }
            else
                e.IsNew = false;

            e.MDP = MDPForm.Data;
            MDPForm.OpenMDPGoody();
        }

        /// <summary>
        /// Shows the notice pointing to the transit declaration form on every call, before opening
        /// or activating the single MDP editor.
        /// </summary>
        private void bMDP_Click(object sender, RoutedEventArgs e)
        {
            MessageBox.Show("Для создания Книжки МДП и выгрузки в АСТАНА-1 используйте форму Транзитной Декларации (ТД)", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Hand);
            
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                if (MDPForm == null)
                {
                    MDPForm = new MDP.MainWindow();
                    MDPForm.Closed += MDPForm_Closed;
                }

                MDPForm.Show();
                MDPForm.Activate();
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        void MDPForm_Closed(object sender, EventArgs e)
        {
            MDPForm = null;
        }

        #endregion

        private void bTransportDecl_Click(object sender, RoutedEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                if (TransportWindow == null)
                {
                    TransportWindow = new TransportDecl.MainWindow();
                    TransportWindow.Closed += TransportWindow_Closed;
                }

                TransportWindow.Show();
                TransportWindow.Activate();
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        void TransportWindow_Closed(object sender, EventArgs e)
        {
            TransportWindow = null;
        }

        /// <summary>
        /// Opens a new, non-modal goods-info window on every click, for today's date with direction
        /// Export and empty strings for the other arguments.
        /// </summary>
        private void btn1_Click(object sender, RoutedEventArgs e)
        {
            Broker.GoodsInfoWindow gi = new Broker.GoodsInfoWindow(DateTime.Today, "", BrokerDataClasses.Service.GoodsHelpDirection.Export, "");
            gi.Owner = this;
            gi.Show();
        }

        private void EditTnved_Closed(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The currency loader is modal, so the rates are refreshed only after it closes.
        /// </summary>
        private void OpenCurrency_Click(object sender, RoutedEventArgs e)
        {
            Services.Metrics.Inc("home_currency_click");
            
            CurrencyLoad.MainWindow cew = new CurrencyLoad.MainWindow();
            cew.Owner = this;
              cew.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            cew.ShowDialog();

            RefreshCurrencyRates();
        }

        /// <summary>
        /// Hides the rate fields and starts the busy indicator on the UI thread, then fetches the
        /// rates on a background thread. RefreshCurrencyRatesThreadPoint shows the fields again
        /// when it finishes.
        /// </summary>
        private void RefreshCurrencyRates()
        {
            labelUSDTitle.Visibility = Visibility.Collapsed;
            labelEURTitle.Visibility = Visibility.Collapsed;
            eUSDDate.Visibility = Visibility.Collapsed;
            eEURDate.Visibility = Visibility.Collapsed;
            eUSDRate.Visibility = Visibility.Collapsed;
            eEURRate.Visibility = Visibility.Collapsed;
            busyCurrency.IsActive = true;
            textUpdateCurrencyRates.Visibility = Visibility.Visible;

            Thread th = new Thread(RefreshCurrencyRatesThreadPoint);
            th.IsBackground = true;
            th.Start();
        }
        
        /// <summary>
        /// True when either rate is missing or not dated today. Border1_OnPreviewMouseLeftButtonUp
        /// opens the currency loader only while it is true.
        /// </summary>
        private bool IsCurrencyRateOutdated { get; set; }
        
        /// <summary>
        /// Runs on a background thread. Both rates are requested with "398" as the first argument.
        /// The static CurrencyRate flags are set around the calls and reset in finally. If a
        /// request throws, the UI update below is never queued, and the fields stay hidden with the
        /// busy indicator running.
        /// </summary>
        private void RefreshCurrencyRatesThreadPoint()
        {
            CurrencyInfo ciUSD;
            CurrencyInfo ciEUR;
            CurrencyRate.IsLongOperation = true;
            CurrencyRate.AllowNewCurrencySpr_autoUpadate = true;
            try
            {
                ciUSD = CurrencyRate.GetCurrencyRate("398", "USD", true);
                ciEUR = CurrencyRate.GetCurrencyRate("398", "EUR", true);
            }
            finally
            {
                CurrencyRate.IsLongOperation = false;
                CurrencyRate.AllowNewCurrencySpr_autoUpadate = true;
            }


            // Controls may only be touched on the UI thread, so the update is queued at
            // ApplicationIdle. A rate dated other than today gets a red date and a warning border.
            // A missing rate keeps its old text but still marks the rates outdated, which turns
            // border1 red and btn3 grey instead of green.
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new Action(() =>
            {
                var errorBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#EA0800"));
                SolidColorBrush borderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFD6DBE8"));
                SolidColorBrush warningBrush = new SolidColorBrush(Color.FromArgb(255, 255, 197, 197));
                IsCurrencyRateOutdated = false;
                if (ciUSD != null)
                {
                    if (ciUSD.Date.Date != DateTime.Today)
                    {
                        eUSDDate.Foreground = errorBrush;
                        eUSDRate.BorderBrush = warningBrush;
                        IsCurrencyRateOutdated = true;
                    }
                    else
                    {
                        eUSDDate.Foreground = Brushes.Black;
                        eUSDRate.BorderBrush = borderBrush;
                    }

                    eUSDDate.Text = ciUSD.Date.ToShortDateString();
                    eUSDRate.Text = ciUSD.RateForEd.ToString();
                }
                else
                {
                    IsCurrencyRateOutdated = true;
                }

                if (ciEUR != null)
                {
                    if (ciEUR.Date.Date != DateTime.Today)
                    {
                        eEURDate.Foreground = errorBrush;
                        eEURRate.BorderBrush = warningBrush;
                        IsCurrencyRateOutdated = true;
                    }
                    else
                    {
                        eEURDate.Foreground = Brushes.Black;
                        eEURRate.BorderBrush = borderBrush;
                    }

                    eEURDate.Text = ciEUR.Date.ToShortDateString();
                    eEURRate.Text = ciEUR.RateForEd.ToString();
                }
                else
                {
                    IsCurrencyRateOutdated = true;
                }

                border1.BorderBrush = IsCurrencyRateOutdated ? new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFD9534F")) : new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF5CB85C"));
                btn3.Background = IsCurrencyRateOutdated ? new SolidColorBrush((Color)ColorConverter.ConvertFromString("#DDDDDD")) : new SolidColorBrush((Color)ColorConverter.ConvertFromString("#DCA4E8CC"));
                busyCurrency.IsActive = false;
                textUpdateCurrencyRates.Visibility = Visibility.Collapsed;
                labelUSDTitle.Visibility = Visibility.Visible;
                labelEURTitle.Visibility = Visibility.Visible;
                eUSDDate.Visibility = Visibility.Visible;
                eEURDate.Visibility = Visibility.Visible;
                eUSDRate.Visibility = Visibility.Visible;
                eEURRate.Visibility = Visibility.Visible;
            }));
        }

        /// <summary>
        /// Single catalog-editor window. The metric is counted on every click, including clicks
        /// that only activate an open editor.
        /// </summary>
        private void btn34_Click(object sender, RoutedEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                Services.Metrics.Inc("home_catalogs_open");
                if (SprForm == null)
                {
                    SprForm = new SprEditor.MainWindow();
                    SprForm.Closed += SprForm_Closed;
                }

                SprForm.Show();
                SprForm.Activate();
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        void SprForm_Closed(object sender, EventArgs e)
        {
            SprForm = null;
        }

        private void bOptions_Click(object sender, RoutedEventArgs e)
        {
            fmProperties fmPr = new fmProperties();
            fmPr.ShowDialog();
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            Services.Metrics.Inc("home_contacts_click");
            Contacts cont = new Contacts();
            cont.Owner = this;
            cont.ShowDialog();
        }

        /// <summary>
        /// The path is built by concatenation, so GetSendXmlDir must return a folder ending in a
        /// separator for senddtxml.exe to be found.
        /// </summary>
        private void bModulesSend_2_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(new ProcessStartInfo(AppData.GetSendXmlDir() + "senddtxml.exe"));
            e.Handled = true;
        }

        /// <summary>
        /// Opens senddtxml.ini from the same folder in Notepad. The path is quoted, so a folder
        /// with spaces stays one argument.
        /// </summary>
        private void bModulesSendProperty_Click(object sender, RoutedEventArgs e)
        {
            ProcessStartInfo info = new ProcessStartInfo(@"notepad.exe");
            info.Arguments = "\"" + AppData.GetSendXmlDir() + "senddtxml.ini\"";
            Process.Start(info);
            e.Handled = true;
        }

        /// <summary>
        /// Opens the module instruction PDF with the shell's default handler, or shows the missing
        /// path in a message box.
        /// </summary>
        private void bModulesInfo_Click(object sender, RoutedEventArgs e)
        {
            string path = Path.Combine(FileUtils.GetPath(), "instructions", "instr модуль пересылки ЭК.pdf");
            if (File.Exists(path))
            {
                Process.Start(path);
                e.Handled = true;
            }
            else
                MessageBox.Show("Не найден файл: " + path);
        }


        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("http://www.vendor.example/about/touch.php");
        }

        private void bCheckUpdate_Click(object sender, RoutedEventArgs e)
        {
            Services.Metrics.Inc("home_check_updates");
            Process.Start("https://www.vendor.example/downloadpage/show/name/programs/par/DownloadPage/par_id/downloads");
        }

        /// <summary>
        /// When IsDBSign2014 is true, only backup instructions are shown. Otherwise the click is
        /// counted and a backup is created directly.
        /// </summary>
        private void bCreateBackup_Click(object sender, RoutedEventArgs e)
        {
            if (AppData.IsDBSign2014())
            {
                BackupLauncherInstructionsWindow win = new BackupLauncherInstructionsWindow();
                win.Owner = this;
                win.ShowDialog();
            }
            else
            {
                Services.Metrics.Inc("home_create_backup");
                CreateBakup();
            }
        }

        /// <summary>
        /// Ensures a BackUp folder exists under the program path, then takes one of two routes.
        /// With IsDBSign2014 and the launcher allowed, the user picks an .sbak file and
        /// UpdaterBackup writes it. Otherwise DBAdmin.exe backs up to the chosen .bak file. The
        /// default name is the database name, an underscore and today's date as dd.MM.yyyy.
        /// Cancelling either dialog does nothing.
        /// </summary>
        private void CreateBakup()
        {
            string pathRoot = FileUtils.GetPath();
            string dir = pathRoot + "BackUp";

            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }

            if (AppData.IsDBSign2014() && global::UpdBackup.UpdaterBackuper.UpdaterBackup.AllowLauncher())
            {
                Microsoft.Win32.SaveFileDialog defFileName = new Microsoft.Win32.SaveFileDialog
                {
                    InitialDirectory = dir,
                    Filter = "*.sbak|*.sbak",
                    FileName = MSSQLUtils.Connection.Database + "_" + DateTime.Today.ToString("dd.MM.yyyy") + ".sbak"
                };

                bool? result = defFileName.ShowDialog();
                if (result == true)
                {
                    var ubp = new global::UpdBackup.UpdaterBackuper.UpdaterBackup();

                    // needBakExt is true when the chosen file's drive root differs from the system
                    // folder's, compared case-insensitively. For example, C:\ and D:\ give true.
                    string diskC = Directory.GetDirectoryRoot(Environment.GetFolderPath(Environment.SpecialFolder.System));
                    string diskBakFile = Directory.GetDirectoryRoot(defFileName.FileName);
                    bool needBakExt = string.Compare(diskC, diskBakFile, true) != 0;

                    ubp.CreateBackup(defFileName.FileName, needBakExt, this, AppData.InstanceRegistry);
                }
            }
            else
            {
                string AdminPath = pathRoot + @"DBAdmin\DBAdmin.exe";
                if (!File.Exists(AdminPath))
                {
                    MessageBox.Show(this, string.Format("Не найден файл \"{0}\".", AdminPath), "Внимание!", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }

                Microsoft.Win32.SaveFileDialog defFileName = new Microsoft.Win32.SaveFileDialog
                {
                    InitialDirectory = dir,
                    Filter = "*.bak|*.bak", 
                    FileName = MSSQLUtils.Connection.Database + "_" + DateTime.Today.ToString("dd.MM.yyyy") + ".bak"
                };

                bool? result = defFileName.ShowDialog();

                if (result != true)
                {
                    return;
                }

                // Both paths are quoted so they stay single arguments. WaitForExit blocks the UI
                // thread until DBAdmin closes.
                string args = string.Format("-backup_db /file:\"{0}\" /not_add_file /show_form /file_udl:\"{1}default.udl\"", defFileName.FileName, pathRoot);
                ProcessStartInfo info = new ProcessStartInfo(AdminPath, args);
                Process proc = Process.Start(info);
                proc.WaitForExit();
            }
        }

        /// <summary>
        /// Returns true when no backup date is known (MinValue) or when the last backup plus days
        /// is earlier than now. For example, a backup at noon on the 1st with days 3 gives noon on
        /// the 4th, and any later moment returns true.
        /// </summary>
        private bool CheckBackup(int days)
        {
            DateTime BackUpdate = MSSQLUtils.GetLastBackupDate(AppData.Connection, false);

            if (BackUpdate == DateTime.MinValue)
                return true;
            
            BackUpdate = BackUpdate.AddDays(days);

            if (BackUpdate.CompareTo(DateTime.Now) < 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Asks for the last-backup date with flag true and adds a fixed 30 days. Returns true only
        /// when that time has passed and now has reached DontShowBackUpOneMonth, so a future value
        /// in that property postpones the reminder. MinValue plus 30 days is long past, so an
        /// unknown date counts as overdue.
        /// </summary>
        private bool CheckBackupRem()
        {
            DateTime BackUpdate = MSSQLUtils.GetLastBackupDate(AppData.Connection, true);

            BackUpdate = BackUpdate.AddDays(30);

            if (BackUpdate.CompareTo(DateTime.Now)<0)
            {
                if (DateTime.Now.CompareTo(AppData.Properties.InterfaceProperty.DontShowBackUpOneMonth) >= 0)
                {
                    return true;
                }                
            }
            return false;
        }

        private void btn2_Click(object sender, RoutedEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                if (SprUPForm == null)
                {
                    SprUPForm = new sprUslPrice();
                    SprUPForm.Closed += SprUPForm_Closed;
                }

                SprUPForm.Show();
                SprUPForm.Activate();
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        void SprUPForm_Closed(object sender, EventArgs e)
        {
            SprUPForm = null;
        }

        private void bReports_Click(object sender, RoutedEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                if (reportWindows == null)
                {
                    reportWindows = new ReportDlg();
                    reportWindows.Closed += reportWindows_Closed;
                }

                reportWindows.Show();
                reportWindows.Activate();
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }
        void reportWindows_Closed(object sender, EventArgs e)
        {
            reportWindows = null;
        }

        /// <summary>
        /// Gives the newly selected tab the tabSelected brush from the control's resources, and
        /// restores the control's background on deselected tabs. SelectionChanged bubbles up from
        /// selectors inside the tabs too; the TabItem checks ignore their items. The catalog
        /// settings button visibility is re-evaluated on every change.
        /// </summary>
        private void tabControl1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count > 0)
            {
                foreach (var rv in e.RemovedItems)
                {
                    if (rv is TabItem)
                    {
                        ((TabItem)rv).Background = tabControl1.Background;
                    }
                }
            }

            if (e.AddedItems.Count > 0)
            {
                foreach (var rv in e.AddedItems)
                {
                    if (rv is TabItem)
                    {
                        ((TabItem)rv).Background = (Brush)((TabControl)sender).Resources["tabSelected"];
                    }
                }
            }
            
            bCatalogsSettings.Visibility = AppData.IsCatSyncEnabled() ? Visibility.Visible : Visibility.Collapsed;
        }
        
        /// <summary>
        /// IsDBSign2014 picks the history source: the web and catalog history page when true, the
        /// local XML file otherwise.
        /// </summary>
        private void FillInfoDataList()
        {
            if (AppData.IsDBSign2014())
            {
                NewNewsMethod();
            }
            else
            {
                OldNewsMethod();
            }
        }
        
        private void bnews_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Each instruction handler builds a path under Instructions and opens it through the
        /// shell. A missing file throws out of the click handler instead of showing a message.
        /// </summary>
        private void bProgramInstruction_Click(object sender, RoutedEventArgs e)
        {
            string path = FileUtils.GetPath() + @"Instructions\ProgramInstructions.docx";
            if (!File.Exists(path))
                throw new Exception(string.Format("Не найден файл \"{0}\".", path));

            Process.Start(new ProcessStartInfo(path));
        }

        private void bTransitInstruction_Click(object sender, RoutedEventArgs e)
        {
            string path = FileUtils.GetPath() + @"Instructions\TransitInstructions.docx";
            if (!File.Exists(path))
                throw new Exception(string.Format("Не найден файл \"{0}\".", path));

            Process.Start(new ProcessStartInfo(path));
        }

        private void bMDPInstruction_Click(object sender, RoutedEventArgs e)
        {
            string path = FileUtils.GetPath() + @"Instructions\MDPInstructions.docx";
            if (!File.Exists(path))
                throw new Exception(string.Format("Не найден файл \"{0}\".", path));

            Process.Start(new ProcessStartInfo(path));
        }

        private void bDTSInstruction_Click(object sender, RoutedEventArgs e)
        {
            string path = FileUtils.GetPath() + @"Instructions\DTSInstructions.docx";
            if (!File.Exists(path))
                throw new Exception(string.Format("Не найден файл \"{0}\".", path));

            Process.Start(new ProcessStartInfo(path));
        }

        private void bKDTInstruction_Click(object sender, RoutedEventArgs e)
        {
            string path = FileUtils.GetPath() + @"Instructions\KDTInstructions.docx";
            if (!File.Exists(path))
                throw new Exception(string.Format("Не найден файл \"{0}\".", path));

            Process.Start(new ProcessStartInfo(path));
        }

        private void bKTSInstruction_Click(object sender, RoutedEventArgs e)
        {
            string path = FileUtils.GetPath() + @"Instructions\KTSInstructions.docx";
            if (!File.Exists(path))
                throw new Exception(string.Format("Не найден файл \"{0}\".", path));

            Process.Start(new ProcessStartInfo(path));
        }

        /// <summary>
        /// Starts ExpImpMaster.exe with the full connection string as a quoted /Connection
        /// argument. A missing executable throws like the instruction handlers.
        /// </summary>
        private void bMergeDB_Click(object sender, RoutedEventArgs e)
        {
            string path = FileUtils.GetPath() + @"ExpImpMaster.exe";

            if (!File.Exists(path))
                throw new Exception(string.Format("Не найден файл \"{0}\".", path));

            Process.Start(new ProcessStartInfo(path, "/Connection=\"" + MSSQLUtils.ConnectionString + "\""));
            e.Handled = true;
        }

        private void button2_Click(object sender, RoutedEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                if (ActWindow == null)
                {
                    ActWindow = new CashBlock.MainWindow();
                    ActWindow.Closed += ActWindow_Closed;
                }

                ActWindow.Show();
                ActWindow.Activate();
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }
        
        private void bCashBlockInstruction_Click(object sender, RoutedEventArgs e)
        {
            string path = FileUtils.GetPath() + @"Instructions\CashBlockInstructions.docx";
            if (!File.Exists(path))
                throw new Exception(string.Format("Не найден файл \"{0}\".", path));

            Process.Start(new ProcessStartInfo(path));
        }

        private void bTnvedAPUInstruction_Click(object sender, RoutedEventArgs e)
        {
            string path = FileUtils.GetPath() + @"Instructions\TnvedAPUInstruction.docx";
            if (!File.Exists(path))
                throw new Exception(string.Format("Не найден файл \"{0}\".", path));

            Process.Start(new ProcessStartInfo(path));
        }

        private void pbBanner_Click(object sender, EventArgs e)
        {
            Process.Start("https://www.vendor.example/software/ved/ved-ts.php");
        }

        private void bUsersMgr_Click(object sender, RoutedEventArgs e)
        {
            var win = new UsersMGR.Views.MainWindow();
            Services.Metrics.Inc("home_users_control");
            win.ShowDialog();
        }

        private void bCatalogsSettings_Click(object sender, RoutedEventArgs e)
        {
            var win = new CatalogsSettingsWindow();
            Services.Metrics.Inc("home_offline_catalogs_update");
            win.ShowDialog();
        }

        /// <summary>
        /// Only users in the admin role see the users-manager button. The value is evaluated once,
        /// in MainWindow_Loaded.
        /// </summary>
        private static Visibility CanExeUsersMgr()
        {
            return !AppData.IsUserinRoleAdmin() ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// Makes Window_Activated show the license state only on the first activation.
        /// </summary>
        private bool isWindowActivated;
        /// <summary>
        /// Runs on every activation and clears the dictionaries owner each time. If Tag holds an
        /// UpdateFailureType, the catalog sync notification is shown once and Tag is cleared. The
        /// bool the constructor may store in Tag is left alone.
        /// </summary>
        private void Window_Activated(object sender, EventArgs e)
        {
            if (!isWindowActivated)
            {
                isWindowActivated = true;
                RefreshLicenseInfo();
            }
            
            AppData.SetDictionariesOwner(null);

            if (Tag != null)
            {
                if (Tag is UpdateFailureType type)
                {
                    CatSyncService.Ref().ShowNotification(type, false, null);
                    Tag = null;
                }
            }
        }

        /// <summary>
        /// Opens the TNVED tree dictionary for today's date, owned by this window. preOpenElapsedMs
        /// is the time spent loading the dictionary before the window was created, and it is passed
        /// to the window. Any exception is logged instead of shown, and the cursor is reset in
        /// finally.
        /// </summary>
        private void bTnvedWebAPU_Click(object sender, RoutedEventArgs e)
        {
            var sw = Stopwatch.StartNew();
            try
            {
                DateTime tndate = DateTime.Today;

                Mouse.OverrideCursor = Cursors.Wait;
                
                var dict = AppData.Dictionarys.GetDictionary((int)Directories.Tnved, tndate);
                var preOpenElapsedMs = sw.ElapsedMilliseconds;
                BaseDict.BaseDictWindow tv = dict.NewWindow();
                tv.Owner = this;

                (tv as Broker.SprDlg.dlgTnvedTree).MinLength = 10;
                (tv as Broker.SprDlg.dlgTnvedTree).IsOpenedFromManager = true;
                (tv as Broker.SprDlg.dlgTnvedTree).PreOpenElapsedMs = preOpenElapsedMs;
                
                dict.ExecWindowed(null, tv, false);

            }
            catch (Exception ex)
            {
                GTDService.Logger.GetLogger().LogException(ex);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        private void OpenWebHistory(object sender, RoutedEventArgs e)
        {
            Process.Start("http://www.vendor.example/downloadpage/show/name/histdt/");
        }

        private void bBDOptimise_Click(object sender, RoutedEventArgs e)
        {
            var w = new DatabaseOptimizationWindow { Owner = this };
            Services.Metrics.Inc("home_optimization_db");
            w.ShowDialog();
        }

        private void bZayavlenie_Click(object sender, RoutedEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                if (StatementWindow == null)
                {
                    StatementWindow = new Broker.Statement.StatementWindow();
                    StatementWindow.Closed += StatementWindow_Closed;
                }

                StatementWindow.Show();
                StatementWindow.Activate();
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }
        private void StatementWindow_Closed(object sender, EventArgs e)
        {
            StatementWindow = null;
        }

        /// <summary>
        /// Opens the statement editor with no file. DocumentDispatcher_OpenStatementDt calls this
        /// with a null sender.
        /// </summary>
        private void bStatementDT_Click(object sender, RoutedEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                if (StatementDTWindow == null)
                {
                    StatementDTWindow = new Broker.StatementDT.StatementDTWindow("");
                    StatementDTWindow.Closed += StatementDTWindow_Closed;
                }
                StatementDTWindow.Show();
                StatementDTWindow.Activate();
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        private void linkTnvedAPU_Click(object sender, RoutedEventArgs e)
        {
            bTnvedWebAPU_Click(null, null);
        }


        private void Banner_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Process.Start("http://www.vendor.example/publication/show/id/199");
        }

        /// <summary>
        /// Async handler that starts a background task to delete folders and files in the user's
        /// temp folder created more than 7 days before today. Only a top-level folder named
        /// BrokerAutoSave is skipped. Errors are ignored item by item. The task is not awaited: the
        /// OS check and the awaited news check run right away.
        /// </summary>
        private async void MainWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    var di = new DirectoryInfo(Path.GetTempPath());

                    foreach (var dir in di.GetDirectories())
                    {
                        try
                        {
                            if (dir.Name == "BrokerAutoSave")
                            {
                                continue;
                            }

                            // For example, a folder created 8 days ago gives CreationTime plus 7
                            // before today's midnight and is removed with its contents. One
                            // created 7 days ago at any hour after midnight gives a time later
                            // than today's midnight and is kept.
                            if (dir.CreationTime.AddDays(7) < DateTime.Today)
                            {
                                dir.Delete(true);
                            }
                        }
                        catch
                        {
                        }
                    }

                    foreach (var file in di.GetFiles())
                    {
                        try
                        {
                            if (file.CreationTime.AddDays(7) < DateTime.Today)
                            {
                                file.Delete();
                            }
                        }
                        catch
                        {
                        }
                    }
                }
                catch
                {
                }
            }, TaskCreationOptions.LongRunning);


            CheckOS();
            
            await NewsWindow.CheckNews(this);
        }

        /// <summary>
        /// A major version below 6 shows alert 0, and version 6.1 without a service pack shows
        /// alert 1. Other versions show nothing.
        /// </summary>
        private void CheckOS()
        {
            OperatingSystem osInfo = Environment.OSVersion;
            if (osInfo.Version.Major < 6)
            {
                new BAD_OS_alert_win(0).ShowDialog();
                return;
            }

            // Windows 7 без пакета обновления
            if (osInfo.Version.Major == 6 && osInfo.Version.Minor == 1 && string.IsNullOrEmpty(osInfo.ServicePack))
                new BAD_OS_alert_win(1).ShowDialog();
        }

        /// <summary>
        /// Here the Closed subscription is a lambda rather than ExpresDTForm_Closed, but both reset
        /// the field.
        /// </summary>
        private void bExpresDT_Click(object sender, RoutedEventArgs e)
        {
          Mouse.OverrideCursor = Cursors.Wait;
          try
          {
            if (ExpresDTForm == null)
            {
              ExpresDTForm = new Broker.ExpresDT.MainWindow("");
              ExpresDTForm.Closed += (o, args) => ExpresDTForm = null;
              
            }

            ExpresDTForm.Show();
            ExpresDTForm.Activate();
          }
          finally
          {
            Mouse.OverrideCursor = null;
          }

        }

        /// <summary>
        /// True while DB_PROPERTY has no SqlServerUserInfoSent row or its value is NULL.
        /// SendSqlServerUserInfo inserts that row, so the info is sent once per database.
        /// </summary>
        public static bool IsNeedSendSqlServerUserInfo()
        {
          SqlCommand comm = new SqlCommand { Connection = AppData.Connection, CommandText = @"select [value] from [DB_PROPERTY] where [name] = 'SqlServerUserInfoSent'" };
          Object val = comm.ExecuteScalar();
          if (val == null || val == DBNull.Value)
          {
            return true;
          }
          return false;
        }

        /// <summary>
        /// Counts one metric whose name carries the SQL Server year, the OS product and release,
        /// and whether the server is local. Underscores are removed from values so the __
        /// separators stay distinct. For example, year 2019 on Windows 10 release 22H2 with a local
        /// server gives sqlserver2019user_os_10__osrelease_22H2__dbhost_local. A non-positive year
        /// returns before the marker is written, so the next close tries again.
        /// </summary>
        public static void SendSqlServerUserInfo()
        {
          var sqlServerVersion = MSSQLUtils.GetSqlServerVersionYear(AppData.Connection);
          if (sqlServerVersion <= 0) return;

          var (os, osRelease) = GetOsProduct();
          var host = TorlaTor.Utils.IsLocalDB(AppData.Connection.DataSource) ? "local" : "remote";

          var info = new Dictionary<string, string>
          {
              {"os", os ?? "unknown"},
              {"osrelease", osRelease ?? "none"},
              {"dbhost", host},
          };

          Services.Metrics.Inc($"sqlserver{sqlServerVersion}user_" + string.Join("__", info.Select(p => p.Key + "_" + p.Value.Replace("_", ""))));
          MSSQLUtils.ExecuteNonQuery("insert [DB_PROPERTY]([Name],[Value]) values('SqlServerUserInfoSent', '1')", null);
        }

        /// <summary>
        /// Reads the Windows version from the registry. A build from 10240 up reports 10, and from
        /// 22000 up 11, with DisplayVersion or else ReleaseId as the release. Older systems map
        /// CurrentVersion 6.3, 6.2 and 6.1 to 8.1, 8 and 7, without a release. A missing key, an
        /// unknown version or any error gives (null, null), and an unparsable build counts as 0.
        /// </summary>
        private static (string, string) GetOsProduct()
        {
            try
            {
                using (var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion"))
                {
                    if (key == null)
                        return (null, null);

                    string buildText = key.GetValue("CurrentBuild")?.ToString() ?? "0";
                    int.TryParse(buildText, out int build);

                    if (build >= 10240)
                    {
                        string release = key.GetValue("DisplayVersion")?.ToString() ?? key.GetValue("ReleaseId")?.ToString() ?? "";
                        string product = build >= 22000 ? "11" : "10";
                        return (product, string.IsNullOrWhiteSpace(release) ? null : release);
                    }

                    switch (key.GetValue("CurrentVersion")?.ToString() ?? "")
                    {
                        case "6.3":
                            return ("8.1", null);
                        case "6.2":
                            return ("8", null);
                        case "6.1":
                            return ("7", null);
                        default:
                            return (null, null);
                    }
                }
            }
            catch
            {
                return (null, null);
            }
        }

        /// <summary>
        /// Same one-time check as IsNeedSendSqlServerUserInfo, here for the DatabaseMetricsSent
        /// marker, with the command disposed.
        /// </summary>
        public static bool IsNeedSendDatabaseMetrics()
        {
          using (SqlCommand comm = new SqlCommand { Connection = AppData.Connection, CommandText = @"select [value] from [DB_PROPERTY] where [name] = 'DatabaseMetricsSent'" })
          {
            Object val = comm.ExecuteScalar();
            if (val == null || val == DBNull.Value)
            {
              return true;
            }
            return false;
          }
        }

        /// <summary>
        /// Sends the database size bucket, the server major version and the edition as counters,
        /// then writes the DatabaseMetricsSent marker. Any error counts db_metrics_exception and
        /// leaves the marker unwritten, so a later close tries again. If the server-property query
        /// returns no row, the method returns before writing the marker.
        /// </summary>
        public static void SendDatabaseMetrics()
        {
            try
            {
                SqlCommand c = new SqlCommand();
                c.Connection = AppData.Connection;

                // size is counted in 8 KB pages, so size*8/1000 is roughly the data size in
                // megabytes; ExecuteScalar takes the first ROWS file only. For example, 131072
                // pages give 1048. That value fails the first test (below 1024) and matches
                // db_size_1_2g.
                c.CommandText = "select (size*8)/1000 from sys.database_files where [type_desc] = 'ROWS'";
                Object v = c.ExecuteScalar();
                if (v != null && v != DBNull.Value)
                {
                    Int32 size = (Int32)v;

                    Int32 currentSize;

                    if (size >= 0 && size < 1024)
                    {
                        Services.Metrics.Inc(@"db_size_0_1g");
                    }
                    else if ((currentSize = size) >= 1 && currentSize < 2048)
                    {
                        Services.Metrics.Inc(@"db_size_1_2g");
                    }
                    else if ((currentSize = size) >= 2 && currentSize < 3072)
                    {
                        Services.Metrics.Inc(@"db_size_2_3g");
                    }
                    else if ((currentSize = size) >= 3 && currentSize < 4096)
                    {
                        Services.Metrics.Inc(@"db_size_3_4g");
                    }
                    else if ((currentSize = size) >= 4 && currentSize < 5120)
                    {
                        Services.Metrics.Inc(@"db_size_4_5g");
                    }
                    else if ((currentSize = size) >= 5 && currentSize < 6144)
                    {
                        Services.Metrics.Inc(@"db_size_5_6g");
                    }
                    else if ((currentSize = size) >= 6 && currentSize < 7168)
                    {
                        Services.Metrics.Inc(@"db_size_6_7g");
                    }
                    else if ((currentSize = size) >= 7 && currentSize < 8192)
                    {
                        Services.Metrics.Inc(@"db_size_7_8g");
                    }
                    else if ((currentSize = size) >= 8 && currentSize < 9216)
                    {
                        Services.Metrics.Inc(@"db_size_8_9g");
                    }
                    else if ((currentSize = size) >= 9 && currentSize < 10240)
                    {
                        Services.Metrics.Inc(@"db_size_9_10g");
                    }
                    else if ((currentSize = size) >= 10240)
                    {
                        Services.Metrics.Inc(@"db_size_10_and_moreg");
                    }
                }

                c.CommandText = "select serverproperty('productversion') as productversion, serverproperty('edition') as edition";
                String productVersion = String.Empty, edition = String.Empty;
                using (SqlDataReader r = c.ExecuteReader())
                {
                    if (!r.Read())
                    {
                      return;
                    }

                    if (r["productversion"] != DBNull.Value)
                        productVersion = r["productversion"] as String;

                    if (r["edition"] != DBNull.Value)
                        edition = r["edition"] as String;
                }

                // The first two characters of productversion select the counter. For example,
                // 15.0.2000.5 gives "15" and db_server_version_2019v, while 9.00.5000 gives "9."
                // and falls to the other counter.
                if (!String.IsNullOrEmpty(productVersion))
                {
                    productVersion = productVersion.Substring(0, 2);
                    switch (productVersion)
                    {
                        case @"10":
                        {
                            Services.Metrics.Inc(@"db_server_version_2008v");
                            break;
                        }
                        case "11":
                        {
                            Services.Metrics.Inc(@"db_server_version_2012v");
                            break;
                        }
                        case @"12":
                        {
                            Services.Metrics.Inc(@"db_server_version_2014v");
                            break;
                        }
                        case "13":
                        {
                            Services.Metrics.Inc(@"db_server_version_2016v");
                            break;
                        }
                        case "14":
                        {
                            Services.Metrics.Inc(@"db_server_version_2017v");
                            break;
                        }
                        case "15":
                        {
                            Services.Metrics.Inc(@"db_server_version_2019v");
                            break;
                        }
                        case "16":
                        {
                            Services.Metrics.Inc(@"db_server_version_2022v");
                            break;
                        }
                        default:
                        {
                            Services.Metrics.Inc(@"db_server_version_otherv");
                            break;                            
                        }
                    }
                }

                // Only the first word of the edition is compared, case-insensitively. For example,
                // "Express Edition (64-bit)" gives "Express" and db_server_edition_expresse.
                if (!String.IsNullOrEmpty(edition))
                {
                    Int32 pos = edition.IndexOf(' ');
                    if (pos > 0)
                    {
                        edition = edition.Substring(0, pos);
                    }

                    if (string.Equals(edition, "express", StringComparison.OrdinalIgnoreCase))
                    {
                        Services.Metrics.Inc(@"db_server_edition_expresse");
                    }
                    else if (string.Equals(edition, "standard", StringComparison.OrdinalIgnoreCase))
                    {
                        Services.Metrics.Inc(@"db_server_edition_standarde");
                    }
                    else if (string.Equals(edition, "enterprise", StringComparison.OrdinalIgnoreCase))
                    {
                        Services.Metrics.Inc(@"db_server_edition_enterprisee");
                    }
                    else if (string.Equals(edition, "developer", StringComparison.OrdinalIgnoreCase))
                    {
                        Services.Metrics.Inc(@"db_server_edition_developere");
                    }
                    else
                    {
                        Services.Metrics.Inc(@"db_server_edition_other");
                    }
                }


                c.CommandText = "insert [DB_PROPERTY]([Name],[Value]) values('DatabaseMetricsSent', '1')";
                c.ExecuteNonQuery();
            }
            catch
            {
              Services.Metrics.Inc("db_metrics_exception");
            }
        }

        private void linkClassificationResolutions_Click(object sender, RoutedEventArgs e)
        {
            Services.Metrics.Inc("home_catalogs_classification_decisions");
            
            Process.Start(@"https://eec.eaeunion.org/comission/department/dep_tamoj_zak/klassifikatsiya-tovarov-v-sootvetstvii-s-tn-ved-eaes/resheniya-o-klassifikatsii-tovarov.php");
        }

        private void linkPreliminaryResolutions_Click(object sender, RoutedEventArgs e)
        {
            Services.Metrics.Inc("home_catalogs_preparatory_decisions");
            Process.Start(@"https://portal.eaeunion.org/sites/odata/_layouts/15/Portal.EEC.Registry.Ui/DirectoryForm.aspx?ViewId=01d0337c-71f3-455b-950d-d882bf9547d9&ListId=0e3ead06-5475-466a-a340-6f69c01b5687&ItemId=219");
        }

        /// <summary>
        /// Statement counterpart of DocumentDispatcher_OpenDT. An editor with data is reused and
        /// NewTD runs only with CloseandNew; otherwise the editor is opened and NewTD always runs.
        /// Nothing is saved first. Both paths register the editor's events and set the wait cursor.
        /// </summary>
        void DocumentDispatcher_OpenStatementDt(OpenStatementDtEventArgs e)
        {
            if (StatementDTWindow != null && StatementDTWindow.Data != null)
            {
                e.Status = OpenStatus.Success;
                if (e.CloseandNew)
                    StatementDTWindow.NewTD();

                e.StatementDt = StatementDTWindow.Data;
                StatementDTWindow.RegistrEvent();
                Mouse.OverrideCursor = Cursors.Wait;
            }
            else
            {
                bStatementDT_Click(null, null);
                StatementDTWindow.NewTD();
                e.StatementDt = StatementDTWindow.Data;
                Mouse.OverrideCursor = Cursors.Wait;
                StatementDTWindow.RegistrEvent();
                e.Status = OpenStatus.New;
            }
        }
        
        /// <summary>
        /// Checks up to 5 times, one second apart, whether the promo host is reachable; the awaited
        /// delays keep the UI responsive under the wait cursor. On success it opens a single promo
        /// window or restores and activates the open one. The request is recorded only when a new
        /// window is created. Failing all five attempts shows the connection message.
        /// </summary>
        private async void bPromo_Click(object sender, RoutedEventArgs e)
        {
            PromoService proService = new PromoService();
            bool connected = false;
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                const int attempts = 5;
                for (int i = 0; i < attempts; i++)
                {
                    if (proService.CheckHostAccessibility())
                    {
                        connected = true;
                        break;
                    }

                    await Task.Delay(1000);
                }
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
            if (connected)
            {
                if (promoWindow == null)
                {
                    proService.WritePromoExpertVedRequested();
                    promoWindow = new PromoExpertVedWindow(proService);
                    promoWindow.Closed += (sender2, e2) => { promoWindow = null; };
                    promoWindow.Show();
                }
                else
                {
                    if (promoWindow.WindowState == WindowState.Minimized)
                        promoWindow.WindowState = WindowState.Normal;
                    promoWindow.Activate();
                }
            }
            else
            {
                MessageBox.Show("Не удалось подключиться к vendor.example.\r\n\r\nВозможно у вас неполадки с интернетом или с настройкой сети."
                                + "\r\nПроверьте доступность vendor.example и попробуйте ещё раз." + "\r\nСоединение необходимо для скачивания установчного дистрибутива Vendor ВЭД+.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        /// <summary>
        /// Clicking the promo text runs the same flow as the promo button, with null arguments.
        /// </summary>
        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            bPromo_Click(null, null);
        }

        /// <summary>
        /// The promo footer appears only when the key allows promo and the license is active. The
        /// window height changes between 465 and 637 to fit it, and the banner transition starts
        /// only when it is shown.
        /// </summary>
        private void SetPromoVisibility()
        {
            if (AppData.ActiveKey.IsAllowPromo && !AppData.ActiveKey.IsLicenseStop)
            {
                gridFooter.Visibility = Visibility.Visible;
                spGetPromoContentPlace.Visibility = Visibility.Visible;
                this.Height = 637;

                WindowHelper.InvokeTransition(transitioningContentControlBanner, 0, TransitionType.Down);
            }
            else
            {
                spGetPromoContentPlace.Visibility = Visibility.Collapsed;
                gridFooter.Visibility = Visibility.Collapsed;
                this.Height = 465;
            }
        }

        /// <summary>
        /// Clicking the rates border opens the currency loader only while the rates are marked
        /// outdated or missing.
        /// </summary>
        private void Border1_OnPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (IsCurrencyRateOutdated)
            {
                OpenCurrency_Click(sender, e);
            }
        }

        /// <summary>
        /// StringWriter whose Encoding reports UTF-8, so an XmlWriter writing to it declares utf-8
        /// instead of StringWriter's default UTF-16.
        /// </summary>
        private class Utf8StringWriter : StringWriter
        {
            public override Encoding Encoding
            {
                get { return Encoding.UTF8; }
            }
        }
    }
}
