using System;
using System.Data.SqlClient;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using BrokerDataClasses;
using Core;
using LicenseProvider;
using Manager.UpdBackup;
using Sector.Core;

namespace UpdBackup.UpdaterBackuper
{
	/// <summary>
	/// Backup of the program's database into a .sbak file, offered when the program manager
	/// (Launcher.exe 2.0.7 or later) is installed; otherwise the DBAdmin tool makes a .bak.
	/// </summary>
	public class UpdaterBackup
	{
		public static bool AllowLauncher()
		{
			return new Provider().AllowLauncher();
		}

		/// <summary>
		/// The DBAdmin tool of the program folder; false when it is not installed.
		/// </summary>
		public static bool GetDbAdminPath(out string path)
		{
			path = Path.Combine(FileUtils.GetPath(), "DBAdmin", "DBAdmin.exe");
			return File.Exists(path);
		}

		/// <summary>
		/// Backs the current database up into fileName while a progress window is shown. With
		/// needBakExt the server first writes into the program's backup folder on its own disk and
		/// the file is then copied to the chosen drive, which the server's account may not reach.
		/// </summary>
		public void CreateBackup(string fileName, bool needBakExt, Window owner, string instanceRegistry)
		{
			// The stored string: an open connection's own one no longer holds the password.
			var connectionString = MSSQLUtils.ConnectionString;
			var database = MSSQLUtils.Connection.Database;
			var progress = new BackupProgressWindow { Owner = owner, Topmost = owner == null };
			progress.progress.IsIndeterminate = true;

			Exception error = null;
			// Started once the window is up, so a fast failure never closes it before it shows.
			progress.Loaded += (sender, e) => Task.Run(() => Backup(connectionString, database, fileName, needBakExt)).ContinueWith(t =>
			{
				error = t.Exception?.GetBaseException();
				progress.Dispatcher.Invoke(() =>
				{
					progress.AllowClosing = true;
					progress.Close();
				});
			});
			progress.ShowDialog();

			if (error != null)
				MessageBox.Show(owner, "Не удалось создать резервную копию базы данных: \"" + error.Message + "\".", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Hand);
			else
				MessageBox.Show(owner, "Резервная копия базы данных создана:\r\n" + fileName, "Резервное копирование", MessageBoxButton.OK, MessageBoxImage.Information);
		}

		private static void Backup(string connectionString, string database, string fileName, bool needBakExt)
		{
			string target = fileName;
			if (needBakExt)
			{
				target = Path.Combine(InitializeBackupFolder.GetBackupDirectory(), Path.GetFileNameWithoutExtension(fileName) + ".bak");
			}

			using (var connection = new SqlConnection(connectionString))
			using (var command = connection.CreateCommand())
			{
				connection.Open();
				command.CommandTimeout = 0;
				command.CommandText = "BACKUP DATABASE @database TO DISK = @file WITH INIT";
				command.Parameters.AddWithValue("@database", database);
				command.Parameters.AddWithValue("@file", target);
				command.ExecuteNonQuery();
			}

			if (needBakExt)
			{
				File.Copy(target, fileName, true);
				File.Delete(target);
			}
		}
	}
}
