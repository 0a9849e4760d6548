/*
 * Decides whether the program may start for a workplace, showing a message or window to explain
 * each obstacle. With a cloud database it requires a cloud-database option whose date is still in
 * the future, and it checks network reachability when the key allows this. Otherwise it matches
 * the connection string against fixed host names, warns the user, and shuts the application down
 * once a cutoff has passed. It then blocks a key that is not current and shows warnings about the
 * server version that do not block startup.
 */
using BrokerDataClasses;
using CommonLib;
using STS.Info;
using System;
using System.Linq;
using System.Windows;

namespace CommonLib.NewLogin.Helpers
{
    public class ProgramRunnableChecker : IProgramRunnableChecker
    {
        public bool IsProgramRunnable(Workplace workplace, Window dialogOwner)
        {
            // A null workplace is rejected without showing any message.
            if (workplace == null)
            {
                return false;
            }
            
            bool isActualKeyVersion;
            bool isLocalDb;
            bool isSqlServer2005;
            if (Sector.Core.MSSQLUtils.IsCloudDatabase)
            {
                STS.Info.OptionInfo optionInfo = workplace.Options.FirstOrDefault((STS.Info.OptionInfo x) => x.IsCloudDB);
                if (optionInfo == null)
                {
                    MessageBox.Show(dialogOwner, "Нет лицензии на облачную базу данных.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return false;
                }
                // A date equal to today already counts as expired.
                if (optionInfo.AdvanceDate <= DateTime.Today)
                {
                    MessageBox.Show(dialogOwner, "Лицензия на облачную базу данных истекла.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return false;
                }
                // Short-circuit evaluation means the accessibility probe runs only when the key
                // allows it, and the ensure call runs only when that probe fails.
                if (workplace.ToKey().IsAllowCloudNetworkEnsure && 
                    !Sector.Core.MSSQLUtils.IsRemoteServerAccessible(new System.Data.SqlClient.SqlConnectionStringBuilder(Sector.Core.MSSQLUtils.ConnectionString).DataSource, 3000) &&
                    !LicContext.EnsureCloudDbNetworkAccessible(workplace.ToKey()))
                {
                    MessageBox.Show(dialogOwner, "Не удалось подключиться к облачной базе данных. Пожалуйста, попробуйте позже или напишите в WhatsApp технической поддержки:\r\n+7 (700) 0000001", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return false;
                }
            }
            else
            {
				string[] legacyCloudHosts = new string[3] { "203.0.113.10", "203.0.113.11", "clouddb.example" };
				// Lowercased so the host match ignores case.
				string connectionString = Sector.Core.MSSQLUtils.ConnectionString.ToLower();
                if (legacyCloudHosts.Any((string x) => connectionString.Contains(x)))
                {
                    BrokerDataClasses.Bootstrap.Container.Resolve<BrokerDataClasses.Service.Dialogs.IDialogService>().ShowCustomInfoMessage("Истекает период использования облачной базы", "Ваши программы перестанут работать 24 апреля.\r\nЧтобы этого не произошло, следует приобрести лицензию «Облачная база данных».\r\n\r\nПросим позвонить или написать в WhatsApp руководителю технической поддержки Ивану Петрову на номер +7 (700) 0000002 – он поможет с лицензией и настройкой облачной базы.", BrokerDataClasses.Service.Dialogs.DialogIcon.Warning);
                    // The warning appears on every start from a matching host, but only after the
                    // cutoff does the application shut down.
                    if (new DateTime(2024, 4, 24) <= DateTime.Now)
                    {
                        Application.Current.Shutdown();
                        return false;
                    }
                }
            }
            AppData.KeyVersion = new System.Version(3, 15);
            isActualKeyVersion = AppData.IsActualKeyVersion;
            // An outdated key is the only version problem that stops startup; its version is shown
            // with two components, or N/A when it is null.
            if (!isActualKeyVersion)
            {
                new OldKeyWarningWindow(AppData.KeyVersion?.ToString(2) ?? "N/A")
                {
                    Owner = dialogOwner
                }.ShowDialog();
                return false;
            }
            isLocalDb = TorlaTor.Utils.IsLocalDB(AppData.Connection.DataSource);
            isSqlServer2005 = Sector.Core.MSSQLUtils.IsSqlServer2005(AppData.Connection);
            // Informational only: the window is modal, but startup continues once it is closed.
            if (isLocalDb && isSqlServer2005)
            {
				new MSSQL2005WarningWindow
				{
					Owner = dialogOwner
				}.ShowDialog();
			}
            bool isSqlServer2008OrLater = Sector.Core.MSSQLUtils.IsSqlServer2008OrLater(AppData.Connection);
            bool hasDbSign2014 = AppData.IsDBSign2014();
            // Also non-blocking; the method still returns true after this window is closed.
            if (isSqlServer2008OrLater && isActualKeyVersion && !hasDbSign2014)
            {
                new NeedAutoUpdateSystemWarningWindow
                {
                    Owner = dialogOwner
                }.ShowDialog();
            }
            return true;
        }
    }
}
