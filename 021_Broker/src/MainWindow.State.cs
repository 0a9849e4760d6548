using System;
using System.Windows.Controls;
using CommonLib.Notifications;

namespace Broker
{
    /// <summary>
    /// The main window's constructor and state (the partial absent from the repository): the ribbon and the
    /// document tabs come from MainWindow.xaml; the documents open beside the declaration (fData) are kept here.
    /// </summary>
    public partial class MainWindow : NotifiableRibbonWindow
    {
        // Documents open beside the declaration: its customs-value declarations, corrections and guarantee.
        private BrokerDataClasses.KDT.KDT fKDT;
        private BrokerDataClasses.KDTKTS.KDTKTS fKdtkts;
        private BrokerDataClasses.KTS.KTS2 fKTS;
        private BrokerDataClasses.DTS.DTS fDTS;
        private BrokerDataClasses.DTS2.DTSout_CUType fDTS2;
        private BrokerDataClasses.PaymentGuaranteeCalculation.PGC fPGC;

        // Autosave of each open document to its file.
        private readonly BrokerDataClasses.AutoSaver fGTDAutoSaver = new BrokerDataClasses.AutoSaver(BrokerDataClasses.AppData.AutoSaveManager.GTD.AutoSaveFile);
        private readonly BrokerDataClasses.AutoSaver fKTSAutoSaver = new BrokerDataClasses.AutoSaver(BrokerDataClasses.AppData.AutoSaveManager.KTS.AutoSaveFile);
        private readonly BrokerDataClasses.AutoSaver fDTSAutoSaver = new BrokerDataClasses.AutoSaver(BrokerDataClasses.AppData.AutoSaveManager.DTS.AutoSaveFile);
        private readonly BrokerDataClasses.AutoSaver fKDTAutoSaver = new BrokerDataClasses.AutoSaver(BrokerDataClasses.AppData.AutoSaveManager.KDT.AutoSaveFile);
        private readonly BrokerDataClasses.AutoSaver fKDTKTSAutoSaver = new BrokerDataClasses.AutoSaver(BrokerDataClasses.AppData.AutoSaveManager.KDTKTS.AutoSaveFile);
        private readonly BrokerDataClasses.AutoSaver fPGCAutoSaver = new BrokerDataClasses.AutoSaver(BrokerDataClasses.AppData.AutoSaveManager.PGC.AutoSaveFile);

        /// <summary>
        /// The currency-rates window, while it is open.
        /// </summary>
        private CommonLib.FormViewCurrencyRate frmFormViewCurrencyRate;

        /// <summary>
        /// ID of the open declaration (Guid.Empty when none).
        /// </summary>
        private Guid fDataID;

        /// <summary>
        /// The declaration opened last: the start page focuses its row.
        /// </summary>
        public Guid LastOpenedDocument { get; set; }

        private bool _isNeedSave;

        /// <summary>
        /// Set while a document is being opened or saved: the handlers that react to edits skip their work.
        /// </summary>
        internal bool isLock;

        /// <summary>
        /// The open declaration is a large document (set when it is loaded).
        /// </summary>
        private bool IsLardgeDocument;

        // The electronic copy (XML) of the document is rebuilt before the next save or export.
        private bool isNeedBuildXmlGTD;
        private bool isNeedBuildXmlKDT;
        private bool isNeedBuildXmlKTS;
        private bool isNeedBuildXmlDTS;
        private bool isNeedBuildXmlPGC;

        // Status-bar elements, taken from their Loaded events (they live in templates of the status bar).
        private ProgressBar progressBar;
        private TextBlock textBar;
        private TextBlock tG47RecalcInfo;

        /// <summary>
        /// The zoom of the document pages (1 = 100%).
        /// </summary>
        private double fScaleFactor = 1;

        /// <summary>
        /// The virtual-warehouse export is shown (read once from AppData.VirtualWarehouseUrl).
        /// </summary>
        private static bool? showButton;

        /// <summary>
        /// The declaration date changed in resolution 2: the DTS is checked after the conversion.
        /// </summary>
        private bool fPendingDtsValidityCheckAfterResolution2DateChange;

        // A file from GTM waits until the open declaration is closed (OpenFileFromGTM_timed).
        private string waitingfilefromgtm;
        private bool waitclosefdata;

        /// <summary>
        /// Sync state of the open declaration, shown in the status bar.
        /// </summary>
        public BrokerDataClasses.DocSync.DeclarationSyncInfo SyncInfo { get; } = new BrokerDataClasses.DocSync.DeclarationSyncInfo();

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        // The onboarding ripple over the versions-history button (MainWindow.VersionsHistoryOnboarding): a new ripple each interval
        // (the length of one ripple), while the user hasn't yet passed the onboarding.
        private bool? _versionsHistoryOnboardingPassed;
        private bool _isVersionsHistoryRippleAnimationActive;
        private DateTime _lastVersionsHistoryRippleAt;
        private readonly TimeSpan _versionsHistoryRippleInterval = TimeSpan.FromMilliseconds(1500);
        private System.Windows.Threading.DispatcherTimer _versionsHistoryRippleTimer;
        private Image _versionsHistoryGlyph;

        /// <summary>
        /// Shown while the open documents are checked for changes before they close.
        /// </summary>
        private CommonLib.ProgressWindow progress_win;

        /// <summary>
        /// The currency-rates window of the open document, while it is open (MainWindow.OpenFromFile moves it to the document
        /// of the selected tab).
        /// </summary>
        private CommonLib.FormViewMainCurrencyRate fCurrencyWindow;

        /// <summary>
        /// The page of the DTS form 3 (a new canvas each time the page is built).
        /// </summary>
        private Canvas canvasDTS3;

        /// <summary>
        /// The program's folder (without the closing separator): the one-time ribbon layout file is read from it.
        /// </summary>
        private readonly string appPath = Core.FileUtils.GetPath().TrimEnd('\\', '/');

        /// <summary>
        /// The file given at start (from GTM): opened when the window has loaded instead of the autosave restore.
        /// </summary>
        private string fileFromGTM;

        /// <summary>
        /// fileName: a document to open at start; empty opens none.
        /// </summary>
        public MainWindow(string fileName)
        {
            fileFromGTM = fileName;
            InitializeComponent();
            BrokerDataClasses.Service.DocumentCreationWorkflow.AskResolution = () => NewDocumentCreatorWindow.AskResolution(this);
            BrokerDataClasses.UIService.OpenCurrencyListDelegate = ShowCurrency;
            BrokerDataClasses.Service.G47Recalc.G47RecalcStatus.RecalcCompleted += OnG47RecalcCompleted;
            OnCreated();
        }

        /// <summary>
        /// Opens the start page (MainWindow.Pages.cs, built together with the other MainWindow partials).
        /// </summary>
        partial void OnCreated();
    }
}
