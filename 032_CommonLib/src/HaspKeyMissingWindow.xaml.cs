/*
 * Modal window that blocks work while a HASP key is missing and polls for the key's return.
 * Loading starts a three-second dispatcher timer and also runs a first check at once. Each check
 * asks HaspKeyPresence on a pool thread. It then shows one of three states: success, a
 * service-unavailable warning, or a missing-key warning that notes when a different key is
 * attached. The window closes only through two paths that set _allowClose: the key coming back
 * (dialog result true, after five seconds) or the user confirming exit (false). Every other close
 * attempt is cancelled.
 */
using BrokerDataClasses;
using STS.Info;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace CommonLib
{
    public partial class HaspKeyMissingWindow : Window, INotifyPropertyChanged
    {
        private static readonly TimeSpan RecheckInterval = TimeSpan.FromSeconds(3);

        private readonly uint _keyId;
        private readonly string _workplace;
        private readonly DispatcherTimer _recheckTimer;
        private string _titleText;
        private string _promptText;
        private string _statusText;
        private Uri _iconSource;
        private Brush _statusBackground;
        private Brush _statusBorderBrush;
        private Brush _statusForeground;
        private Visibility _exitButtonVisibility;
        /// <summary>
        /// Guards against overlapping checks when a check runs longer than the timer interval. It
        /// is only touched on the UI thread, because the timer is a DispatcherTimer and awaits
        /// resume with ConfigureAwait(true).
        /// </summary>
        private bool _isChecking;
        /// <summary>
        /// Read by Window_Closing. It stays false until a code path deliberately ends the dialog,
        /// so any other attempt to close the window is cancelled.
        /// </summary>
        private bool _allowClose;

        public HaspKeyMissingWindow(uint keyId, string workplace)
        {
            InitializeComponent();

            ExitCommand = new RelayCommand(_ => OnExitCommandExecuted());
            DataContext = this;

            _keyId = keyId;
            _workplace = workplace;
            // Fills the initial warning texts before the first check so the window never opens
            // blank.
            SetMissingKeyTexts("Ожидание HASP-ключа...");
            _recheckTimer = new DispatcherTimer
            {
                Interval = RecheckInterval
            };
            _recheckTimer.Tick += RecheckTimer_Tick;
        }

        public ICommand ExitCommand { get; }

        public string TitleText
        {
            get { return _titleText; }
            private set
            {
                if (_titleText == value) return;
                _titleText = value;
                OnPropertyChanged(nameof(TitleText));
            }
        }

        public string PromptText
        {
            get { return _promptText; }
            private set
            {
                if (_promptText == value) return;
                _promptText = value;
                OnPropertyChanged(nameof(PromptText));
            }
        }

        public string StatusText
        {
            get { return _statusText; }
            private set
            {
                if (_statusText == value) return;
                _statusText = value;
                OnPropertyChanged(nameof(StatusText));
            }
        }

        public Uri IconSource
        {
            get { return _iconSource; }
            private set
            {
                if (_iconSource == value) return;
                _iconSource = value;
                OnPropertyChanged(nameof(IconSource));
            }
        }

        public Brush StatusBackground
        {
            get { return _statusBackground; }
            private set
            {
                // Brushes are compared by reference. Every caller creates new SolidColorBrush
                // instances, so each assignment raises a notification.
                if (ReferenceEquals(_statusBackground, value)) return;
                _statusBackground = value;
                OnPropertyChanged(nameof(StatusBackground));
            }
        }

        public Brush StatusBorderBrush
        {
            get { return _statusBorderBrush; }
            private set
            {
                if (ReferenceEquals(_statusBorderBrush, value)) return;
                _statusBorderBrush = value;
                OnPropertyChanged(nameof(StatusBorderBrush));
            }
        }

        public Brush StatusForeground
        {
            get { return _statusForeground; }
            private set
            {
                if (ReferenceEquals(_statusForeground, value)) return;
                _statusForeground = value;
                OnPropertyChanged(nameof(StatusForeground));
            }
        }

        public Visibility ExitButtonVisibility
        {
            get { return _exitButtonVisibility; }
            private set
            {
                if (_exitButtonVisibility == value) return;
                _exitButtonVisibility = value;
                OnPropertyChanged(nameof(ExitButtonVisibility));
            }
        }

        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The timer starts before the first check. If a tick arrives while that check is still
            // running, _isChecking makes it return at once.
            _recheckTimer.Start();
            await CheckKeyAsync();
        }

        private async void RecheckTimer_Tick(object sender, EventArgs e)
        {
            await CheckKeyAsync();
        }

        private async Task CheckKeyAsync()
        {
            if (_isChecking)
                return;

            _isChecking = true;

            try
            {
                // GetKeyState may block, so it runs off the UI thread. ConfigureAwait(true) brings
                // the rest of the method back to the dispatcher, so the bound properties are set
                // there.
                var state = await Task.Run(() => HaspKeyPresence.GetKeyState(_keyId)).ConfigureAwait(true);

                if (state == HaspKeyState.Present)
                {
                    // Polling stops before the five-second success display so no later check can
                    // overwrite the success state.
                    _recheckTimer.Stop();
                    await ShowSuccessAndCloseAsync();
                    return;
                }

                // Only the status line changes here; the previous title, icon and colours stay as
                // they were while polling continues.
                if (state == HaspKeyState.Unknown)
                {
                    StatusText = "Не удалось проверить состояние HASP-ключа. Проверка продолжается...";
                    return;
                }

                // The timer keeps running, so once the service is started the next check moves on
                // to the key state.
                if (state == HaspKeyState.ServiceUnavailable)
                {
                    SetWarningStatusColors();
                    IconSource = new Uri("pack://application:,,,/CommonLib;component/Image/warning-2.svg");
                    ExitButtonVisibility = Visibility.Visible;
                    TitleText = "Проверка HASP-ключа невозможна";
                    PromptText = "Служба Sentinel LDK License Manager не запущена. Запустите службу или перезагрузите компьютер - проверка возобновится автоматически.";
                    StatusText = "Ожидание запуска службы Sentinel LDK License Manager...";
                    return;
                }

                // Reached for any state other than Present, Unknown or ServiceUnavailable. If some
                // other key is attached, the status names the required workplace, or refers to the
                // signed-in key when _workplace is blank. Otherwise the plain waiting text is
                // shown.
                var anyKeyPresent = await Task.Run(() => HaspKeyPresence.AnyKeyPresent()).ConfigureAwait(true);
                SetMissingKeyTexts(anyKeyPresent
                    ? "Обнаружен другой HASP-ключ. Для продолжения нужен ключ" +
                        (string.IsNullOrWhiteSpace(_workplace)
                            ? ", под которым выполнен вход."
                            : " рабочего места № " + _workplace + ".")
                    : "Ожидание HASP-ключа...");
            }
            finally
            {
                _isChecking = false;
            }
        }

        /// <summary>
        /// Puts the window into the missing-key warning state; the prompt names the workplace
        /// number only when _workplace has non-whitespace text.
        /// </summary>
        private void SetMissingKeyTexts(string statusText)
        {
            SetWarningStatusColors();
            IconSource = new Uri("pack://application:,,,/CommonLib;component/Image/warning-2.svg");
            ExitButtonVisibility = Visibility.Visible;
            TitleText = "HASP-ключ извлечён из компьютера";
            PromptText = string.IsNullOrWhiteSpace(_workplace)
                ? "Вставьте HASP-ключ обратно, чтобы продолжить работу. Наличие ключа проверяется автоматически."
                : "Вставьте обратно HASP-ключ рабочего места № " + _workplace + ", чтобы продолжить работу. Наличие ключа проверяется автоматически.";
            StatusText = statusText;
        }

        private async Task ShowSuccessAndCloseAsync()
        {
            IconSource = new Uri("pack://application:,,,/CommonLib;component/Image/success-2.svg");
            StatusBackground = new SolidColorBrush(Color.FromRgb(235, 248, 238));
            StatusBorderBrush = new SolidColorBrush(Color.FromRgb(162, 216, 176));
            StatusForeground = new SolidColorBrush(Color.FromRgb(34, 107, 55));
            ExitButtonVisibility = Visibility.Collapsed;
            TitleText = "HASP-ключ возвращён";
            PromptText = "Ключ снова подключён. Работа программы будет разблокирована автоматически.";
            StatusText = "Возобновление работы...";
            await Task.Delay(TimeSpan.FromSeconds(5));

            // _allowClose must be set before DialogResult. Assigning DialogResult to a modal
            // window closes it and raises Closing, which would otherwise cancel the close.
            _allowClose = true;
            DialogResult = true;
        }

        private void SetWarningStatusColors()
        {
            StatusBackground = new SolidColorBrush(Color.FromRgb(255, 248, 230));
            StatusBorderBrush = new SolidColorBrush(Color.FromRgb(244, 212, 124));
            StatusForeground = new SolidColorBrush(Color.FromRgb(138, 90, 0));
        }

        /// <summary>
        /// Asks for confirmation because leaving ends the dialog with false. Answering anything but
        /// Yes keeps the window open and polling.
        /// </summary>
        private void OnExitCommandExecuted()
        {
            var question =
                "Работа программы будет завершена." + Environment.NewLine +
                "Все несохранённые изменения в открытых документах будут потеряны." + Environment.NewLine +
                Environment.NewLine +
                "Чтобы сохранить работу, верните HASP-ключ и сохраните документы обычным способом." + Environment.NewLine +
                Environment.NewLine +
                "Завершить работу программы?";

            var result = MessageBox.Show(this, question, "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Warning);

            if (result != MessageBoxResult.Yes)
                return;

            // Stops polling first so a tick cannot start a check while the dialog is closing.
            _recheckTimer.Stop();
            _allowClose = true;
            DialogResult = false;
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            e.Cancel = !_allowClose;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
