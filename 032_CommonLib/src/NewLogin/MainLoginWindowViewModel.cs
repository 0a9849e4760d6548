/*
 * Holds the login window state and performs the sign-in. The workplace and legacy-user lists live
 * on ILoginContextService; this class re-raises their change notifications and re-picks the
 * selected workplace whenever the list changes. InitializeAsync fills those lists. SignIn then
 * checks, in this order, the chosen workplace, the runnable check, the users table and the key's
 * license. On success it sets the active key and user in AppData, opens the catalogs and saves the
 * last login and key number. It returns null for success or the text of the refusal.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using BrokerDataClasses;
using CommonLib.NewLogin.Helpers;
using CommonLib.Properties;
using Sector.Account;

namespace CommonLib.NewLogin
{
    /// <summary>
    /// Окно входа в программу: выбор рабочего места (ключа) и вход пользователя по логину и паролю.
    /// </summary>
    public class MainLoginWindowViewModel : INotifyPropertyChanged
    {
        private readonly ILoginContextService _loginContextService;
        private readonly IProgramRunnableChecker _programRunnableChecker;
        private Workplace _selectedWorkplace;
        private string _login;
        private bool _isLoading;

        /// <summary>
        /// Uses the default ProgramRunnableChecker; the second constructor lets another checker be
        /// supplied.
        /// </summary>
        public MainLoginWindowViewModel(ILoginContextService loginContextService)
            : this(loginContextService, new ProgramRunnableChecker())
        {
        }

        public MainLoginWindowViewModel(ILoginContextService loginContextService, IProgramRunnableChecker programRunnableChecker)
        {
            _loginContextService = loginContextService;
            _programRunnableChecker = programRunnableChecker;
            // PropertyChangedEventManager subscribes weakly, so the long-lived service does not
            // keep this view model alive. Each handler fires only for the named property.
            PropertyChangedEventManager.AddHandler(_loginContextService, OnWorkplacesChanged, nameof(ILoginContextService.AvailableWorkplaces));
            PropertyChangedEventManager.AddHandler(_loginContextService, OnLegacyUsersChanged, nameof(ILoginContextService.LegacyUsers));
        }

        public ILoginContextService LoginContext => _loginContextService;

        public ObservableCollection<Workplace> Workplaces => _loginContextService.AvailableWorkplaces;

        public ObservableCollection<string> LegacyUsers => _loginContextService.LegacyUsers;

        public Workplace SelectedWorkplace
        {
            get => _selectedWorkplace;
            set
            {
                // Skips unchanged values so bindings get no redundant notifications.
                if (_selectedWorkplace == value)
                    return;
                _selectedWorkplace = value;
                OnPropertyChanged(nameof(SelectedWorkplace));
            }
        }

        public string Login
        {
            get => _login;
            set
            {
                if (_login == value)
                    return;
                _login = value;
                OnPropertyChanged(nameof(Login));
            }
        }

        public bool IsLoading
        {
            get => _isLoading;
            private set
            {
                if (_isLoading == value)
                    return;
                _isLoading = value;
                OnPropertyChanged(nameof(IsLoading));
            }
        }

        /// <summary>
        /// Загружает рабочие места и пользователей. Ошибка одной загрузки пишется в журнал и не
        /// мешает остальным.
        /// </summary>
        public async Task InitializeAsync()
        {
            // IsLoading stays true for the whole sequence; the finally block resets it even if
            // something escapes the inner guards.
            IsLoading = true;
            try
            {
                // If the settings cannot be read, Login keeps its current value.
                try { Login = Settings.Default.LastUserName; } catch { }
                // The loads run one after another, each starting only when the previous one has
                // finished; a failure in one is logged by Load and the next still runs.
                await Load(() => _loginContextService.LoadWorkplacesAsync());
                await Load(_loginContextService.LoadLegacyUsersAsync);
                await Load(_loginContextService.LoadRemoteUsersAsync);
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Вход по логину и паролю. Нужны рабочее место, разрешение на запуск программы
        /// (ProgramRunnableChecker), верный логин и пароль и действующая лицензия ключа.
        /// Возвращает текст отказа или null при успешном входе.
        /// </summary>
        public string SignIn(string password, Window dialogOwner)
        {
            if (SelectedWorkplace == null)
                return "Выберите рабочее место.";

            // An empty string tells the view that nothing more should be shown.
            if (!_programRunnableChecker.IsProgramRunnable(SelectedWorkplace, dialogOwner))
                return string.Empty;

            Guid userId;
            string userName;
            string refusal;
            // The refusal is either the wrong-password text or the blocked text produced by
            // UserPassword.Check.
            if (!FindUser(Login, password, out userId, out userName, out refusal))
                return refusal;

            // The key is made active before its license is checked and reset to null when the
            // license is invalid, so a rejected key is not left active.
            AppData.ActiveKey = SelectedWorkplace.ToKey();
            if (AppData.ActiveKey.Profile?.ProfileState == TicketState.Invalid)
            {
                AppData.ActiveKey = null;
                return "Полученная лицензия не действительна. Проверьте правильно ли установлены системные часы и/или дата.";
            }

            // The user is set and the catalogs are opened only after the license check has passed.
            AppData.SetUser(userId, userName);
            OpenCatalogs();
            try
            {
                Settings.Default.LastUserName = Login;
                int lastKey;
                // Only a numeric workplace number updates LastKey: "12" stores 12, while a
                // non-numeric or null number keeps the old value.
                if (int.TryParse(SelectedWorkplace.Number, out lastKey))
                    Settings.Default.LastKey = lastKey;
                Settings.Default.Save();
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Образ справочников и службы над ним, как их ставит вход через портал: без синхронизации берётся
        /// последний сохранённый образ; ошибка выбора образа пишется в журнал, службы строятся над прежним.
        /// </summary>
        private static void OpenCatalogs()
        {
            try
            {
                // The types are initialized before SetImage. A failure in either step is logged,
                // and CreateCatServices still runs, receiving the negation of
                // AppData.IsCatSyncEnabled().
                Cat.Desktop.SDK.Helpers.SqliteTypesInitializer.Initialize();
                CatSyncService.Ref().SetImage();
            }
            catch (Exception ex)
            {
                BrokerDataClasses.Service.GTDService.Logger.GetLogger().LogException(ex);
            }
            AppData.CreateCatServices(!AppData.IsCatSyncEnabled());
        }

        /// <summary>
        /// Пользователь из таблицы users с этим логином и паролем (пароль сверяется в виде, в каком его
        /// хранит менеджер пользователей, UserPassword); заблокированный не входит. refusal - текст отказа.
        /// </summary>
        private static bool FindUser(string login, string password, out Guid userId, out string userName, out string refusal)
        {
            // These defaults mean that a login with no matching rows returns false with the
            // wrong-password text.
            userId = Guid.Empty;
            userName = string.Empty;
            refusal = UserPassword.WrongPassword;
            using (SqlCommand command = new SqlCommand("select ID,Name,Password,blocked from users where Login=@Login", AppData.Connection))
            {
                // A null login is sent as an empty string.
                command.Parameters.Add("Login", SqlDbType.NVarChar).Value = login ?? string.Empty;
                using (SqlDataReader reader = command.ExecuteReader())
                {
                    // Rows with the same login are tried in turn and the first that passes wins.
                    // When none passes, refusal holds the last row's result. For example, a
                    // blocked row with the right password followed by a row with a wrong password
                    // yields the wrong-password text.
                    while (reader.Read())
                    {
                        refusal = UserPassword.Check(reader["Password"] as string,
                            reader["blocked"] != DBNull.Value && Convert.ToBoolean(reader["blocked"]), password);
                        if (refusal != null)
                            continue;
                        // A null Name leaves userName empty.
                        if (reader["Name"] != DBNull.Value)
                            userName = (string)reader["Name"];
                        userId = (Guid)reader["ID"];
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Runs one load and logs any exception without rethrowing it, so InitializeAsync can
        /// continue.
        /// </summary>
        private static async Task Load(Func<Task> load)
        {
            try
            {
                await load();
            }
            catch (Exception ex)
            {
                BrokerDataClasses.Service.GTDService.Logger.GetLogger().LogException(ex);
            }
        }

        /// <summary>
        /// После загрузки выбирается то же рабочее место, иначе последнее использованное.
        /// </summary>
        private void OnWorkplacesChanged(object sender, PropertyChangedEventArgs e)
        {
            // Keeps the current selection's number. Only when nothing is selected does it fall
            // back to LastKey from the settings. If no workplace has that number, the first one is
            // chosen, and an empty list gives null. For example, if the selected "5" is missing
            // from the new list, the first workplace is selected and LastKey is not consulted.
            string number = SelectedWorkplace?.Number;
            if (number == null)
            {
                try { number = Settings.Default.LastKey.ToString(); } catch { }
            }
            SelectedWorkplace = Workplaces.FirstOrDefault(w => w.Number == number) ?? Workplaces.FirstOrDefault();
            // Raised so that bindings re-read the collection the service now exposes.
            OnPropertyChanged(nameof(Workplaces));
        }

        private void OnLegacyUsersChanged(object sender, PropertyChangedEventArgs e)
        {
            // Raised so that bindings re-read the legacy user collection.
            OnPropertyChanged(nameof(LegacyUsers));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
