/*
 * Prepares the process-wide state the comparison tool needs, in a fixed order inside Init. The
 * order is a private temp folder, headless answers for UI prompts, the local STS database
 * connection, the dependency container and mapper, the prod or test environment, dictionaries and
 * the catalog image, the settings user, and the license key last. Each step whose prerequisite is
 * missing throws InvalidOperationException, so a failed Init stops the tool instead of leaving it
 * half-configured. UserName, UserId and TempDirectory are static and are filled by Init. CleanTemp
 * is also called by DiffRunner after every declaration to delete leftover temporary files.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using BrokerDataClasses;
using BrokerDataClasses.Service;
using BrokerDataClasses.Service.Dialogs;
using BrokerDataClasses.Service.G47Recalc;
using BrokerDataClasses.Service.G47Recalc.Diagnostics;
using Core;
using Sector.Core;
using STS.Info;
using Unity;
namespace G47DiffRunner
{
    static class AppEnvironment
    {
        /// <summary>
        /// Read and cleared only when Init runs with options.Prod; in test mode an inherited value
        /// is left as it is.
        /// </summary>
        const string CloudUrlEnvironmentVariable = "STS_CLOUD_V1_URL";

        public static string UserName { get; private set; }
        public static Guid UserId { get; private set; }


        /// <summary>
        /// Empty until RedirectTempDirectory runs; while it is empty, CleanTemp does nothing.
        /// </summary>
        public static string TempDirectory { get; private set; }


        /// <summary>
        /// Without options.TempDirectory, the folder is "G47DiffRunner.temp" beside the executable.
        /// Setting TMP and TEMP for this process sends temp files from APIs that read those
        /// variables into a folder CleanTemp is allowed to empty. Files left in that folder by an
        /// earlier run are deleted at once.
        /// </summary>
        static void RedirectTempDirectory(Options options, Action<string> log)
        {
            TempDirectory = string.IsNullOrEmpty(options.TempDirectory)
                ? System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "G47DiffRunner.temp")
                : options.TempDirectory;
            // CreateDirectory does nothing when the folder already exists, so reusing the same
            // folder across runs is fine.
            System.IO.Directory.CreateDirectory(TempDirectory);
            Environment.SetEnvironmentVariable("TMP", TempDirectory);
            Environment.SetEnvironmentVariable("TEMP", TempDirectory);
            CleanTemp();
            log("Временные файлы: " + TempDirectory);
        }

        public static void CleanTemp()
        {
            // Returns without action before Init or when the folder has been removed.
            if (string.IsNullOrEmpty(TempDirectory) || !System.IO.Directory.Exists(TempDirectory)) return;
            foreach (var file in System.IO.Directory.GetFiles(TempDirectory))
            {
                // Only top-level files are deleted; subfolders stay. A locked file is skipped
                // silently and retried on the next call.
                try { System.IO.File.Delete(file); }
                catch { /* файл ещё занят — оставляем до следующего прохода */ }
            }
        }


        /// <summary>Полная инициализация окружения.</summary>
        public static void Init(Options options, Action<string> log)
        {
            RedirectTempDirectory(options, log);
            // The three delegates replace interactive choices with fixed answers so a calculation
            // never waits on a window. The rate choice takes the first offered rate, or null when
            // the list is empty. Both yes/no prompts answer Yes.
            UIService.SetTestRegime();
            UIService.SelectRatesDelegate = delegate (RateType rateType, int goodyNum, string tnved, System.ComponentModel.BindingList<RateInfo> rates)
            {
                if (rates.Count > 0)
                    return rates[0];
                return null;
            };
            UIService.NeedClearPaymentsDelegate = delegate (string msg, string title, System.Windows.MessageBoxButton buttons, System.Windows.MessageBoxImage icon)
            {
                return System.Windows.MessageBoxResult.Yes;
            };
            UIService.IsNeedLoadRatesFromDBDelegate = delegate (string msg, string title, System.Windows.MessageBoxButton buttons, System.Windows.MessageBoxImage icon)
            {
                return System.Windows.MessageBoxResult.Yes;
            };
            // A missing StsDb is passed on as an empty string. If Connect still leaves Connection
            // null, Init stops with the message about --db or default.udl.
            MSSQLUtils.InitConnectionString(options.StsDb ?? string.Empty);
            if (MSSQLUtils.Connection == null)
                MSSQLUtils.Connect();
            if (MSSQLUtils.Connection == null)
                throw new InvalidOperationException(
                    "Не удалось подключиться к локальной БД STS. Укажите --db либо положите default.udl рядом с exe.");

            LoggerFactory.Initialize(new BdkLoggerConfiguration());
            // The dialog service is replaced by a headless instance, and the active-window
            // provider is registered as a singleton. This happens before any service that could
            // show a dialog is resolved.
            Bootstrap.RegisterDependecies(container =>
            {
                container.RegisterInstance(typeof(IDialogService), null, new HeadlessDialogService(), null);
                container.RegisterSingleton<CommonLib.Services.IActiveWindowProvider, CommonLib.Services.ActiveWindowService>();
            });
            Bootstrap.RegisterMapper();
            // Urls.isProd and BuildType are set before the URLs are logged and before the catalog,
            // cat and license services below are created, so they all work against the same
            // environment.
            Urls.isProd = options.Prod;
            AppData.BuildType = options.Prod ? BuildType.Prod : BuildType.Test;

            // В боевом контуре унаследованная переменная с адресом облака сбрасывается,
            // чтобы сверка шла на продовый CloudAPI.
            if (options.Prod)
            {
                var inherited = Environment.GetEnvironmentVariable(CloudUrlEnvironmentVariable);
                if (!string.IsNullOrWhiteSpace(inherited))
                {
                    Environment.SetEnvironmentVariable(CloudUrlEnvironmentVariable, null);
                    log($"Переменная {CloudUrlEnvironmentVariable}={inherited} сброшена для этого процесса: " +
                        "сверка идёт на продовом CloudAPI.");
                }
            }
            log($"Контур: {(options.Prod ? "PROD" : "TEST")}; CloudAPI {Urls.CloudUrl}; Login {Urls.LoginUrl}");
            if (AppData.Dictionarys == null)  throw new InvalidOperationException("Не удалось инициализировать справочники (AppData.Dictionarys).");
            SQLitePCL.Batteries.Init();
            Cat.Desktop.SDK.Helpers.SqliteTypesInitializer.Initialize();

            // SetImage runs before CatalogsImageFullPath is checked; an empty path there means
            // there is no catalog image to work with.
            CommonLib.CatSyncService.Ref().SetImage();
            if (string.IsNullOrEmpty(AppData.CatalogsImageFullPath))
                throw new InvalidOperationException(
                    "Не найден образ каталогов. Запустите основное приложение, чтобы оно скачало каталоги, и повторите.");
            AppData.CreateCatServices(false);
            // The user is resolved after the cat services exist; its id is given to SetUser and
            // InitializeContext, so that user's settings profile applies to every calculation in
            // the run.
            var user = ResolveUser(options.UserId);
            UserId = user.Key;
            UserName = user.Value;
            AppData.SetUser(UserId, UserName);
            AppData.InitializeContext(UserId);
            log($"Пользователь настроек: {UserName} ({UserId})");

            InitLicense(log);
            
            // Registers save-object types from the assembly that defines GTD. This needs the
            // context and license set up earlier.
            SaveObjectTypeFactory.Load(new System.Reflection.Assembly[] { typeof(GTD).Assembly });
            G47PerfLog.Enabled = false;
        }

        /// <summary>Профиль настроек, которым считается расчёт.
        /// По умолчанию — первый по имени пользователь в локальной БД, у которого задан профиль.</summary>
        static System.Collections.Generic.KeyValuePair<Guid, string> ResolveUser(Guid? explicitId)
        {
            // Uses the shared MSSQLUtils connection, so it must run after Init's connection check.
            // With an explicit id, the row is accepted only if it also has a PropertyPresetID; a
            // user without a profile gives the same error as an unknown id.
            using (var command = MSSQLUtils.Connection.CreateCommand())
            {
                if (explicitId.HasValue)
                {
                    command.CommandText = "SELECT TOP (1) [ID], [Name] FROM dbo.[Users] WHERE [ID] = @id AND [PropertyPresetID] IS NOT NULL";
                    command.Parameters.AddWithValue("@id", explicitId.Value);
                }
                else command.CommandText = "SELECT TOP (1) [ID], [Name] FROM dbo.[Users] WHERE [PropertyPresetID] IS NOT NULL ORDER BY [Name]";
                using (var reader = command.ExecuteReader())
                {
                    if (!reader.Read())
                        throw new InvalidOperationException(explicitId.HasValue
                            ? $"В локальной БД нет пользователя {explicitId.Value} с профилем настроек."
                            : "В локальной БД нет ни одного пользователя с профилем настроек (Users.PropertyPresetID).");
                    // The id column is cast straight to Guid; Name comes back null when the column
                    // is NULL, because it is read with "as string".
                    return new System.Collections.Generic.KeyValuePair<Guid, string>((Guid)reader[0], reader[1] as string);
                }
            }
        }

        /// <summary>
        /// Every key loads its license data; a key whose license is stopped is updated once and
        /// then reloaded. An exception on one key is logged with its workplace ("?" when unknown)
        /// and does not stop the loop, so all keys still reach AppData.SetKeys.
        /// </summary>
        static void InitLicense(Action<string> log)
        {
            var keys = LicContext.GetKeys();
            foreach (var key in keys)
            {
                try
                {
                    key.LoadLicenseData();
                    if (!key.IsLicenseStop) continue;
                    key.UpdateLicense();
                    key.LoadLicenseData();
                }
                catch (Exception ex)
                {
                    log($"Лицензия (рабочее место {key.Key?.Workplace ?? "?"}): {ex.Message}");
                }
            }
            AppData.SetKeys(keys);

            // Among several suitable keys, the first in GetKeys order becomes ActiveKey. Null keys
            // and keys without a Key object are skipped.
            var active = keys.FirstOrDefault(k => k != null && k.Key != null && k.IsProfileValid
                                                  && k.IsWorkplaceNumberFilled && k.IsAllowCloud);
            if (active == null)
                throw new InvalidOperationException(
                    $"Не найден пригодный лицензионный ключ. Для обращения к {Urls.CloudUrl} нужен ключ с заполненным профилем, " +
                    "номером рабочего места и правом на облако (CLD).");
            AppData.ActiveKey = active;
            // Без Settings.xml включаем новый механизм явно — иначе расчёт шёл бы старым и сравнивать было бы нечего.
            G47RecalcRouting.UseNewMechanism = true;
            log($"Лицензия: рабочее место {active.Key.Workplace}, БИН {active.Profile.BIN}");
        }
    }
}
