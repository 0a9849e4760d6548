/*
 * Guides the user through saving a database backup, preferably to a removable drive. The
 * constructor chooses the mode: UpdaterBackup writing .sbak files, or launching DBAdmin.exe for
 * .bak files. selectFolder asks for a target file and rejects any location on the same drive as
 * the system or program folder by switching to a warning tab. From that tab, makeBackap runs the
 * backup with the stored path anyway. If the window closes without a backup started, the "don't
 * remind for a month" choice is saved.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Interop;
using Broker;
using BrokerDataClasses;
using Core;
using Sector.Core;
using Manager.UpdBackup;
using UpdBackup.UpdaterBackuper;

namespace Manager
{
	/// <summary>
	/// Логика взаимодействия для Window_Master_BackupOnRemovable.xaml
	/// </summary>
	public partial class Window_Master_BackupOnRemovable : Window
	{
		private bool allowLauncher;
		public Window_Master_BackupOnRemovable()
		{
			InitializeComponent();
			// The mode is fixed once per window; both backup handlers read it.
			allowLauncher = AppData.IsDBSign2014() && UpdaterBackup.AllowLauncher();
		}

		private string path = "";
		private void selectFolder(object sender, RoutedEventArgs e)
		{
			// curDir is joined to "default.udl" with no separator, so it must already end with
			// one.
			string curDir = FileUtils.GetPath();
			string rem = string.Empty;
			// The first ready removable drive wins; without one, the configured backup folder is
			// offered.
			foreach (var drive in DriveInfo.GetDrives())
			{
				if (drive.IsReady && drive.DriveType == DriveType.Removable)
				{
					rem = drive.RootDirectory.ToString();
					break;
				}
			}

			var saveFileDialog = new Microsoft.Win32.SaveFileDialog();
			saveFileDialog.AddExtension = true;
			saveFileDialog.Filter = allowLauncher ? "*.sbak|*.sbak" : "*.bak|*.bak";
			if (!String.IsNullOrEmpty(rem))
			{
				saveFileDialog.InitialDirectory = rem;
			}
			else
			{
				saveFileDialog.InitialDirectory = BrokerDataClasses.InitializeBackupFolder.GetBackupDirectory();
			}

			// The default name is "<database>_<today as dd.MM.yyyy>" plus the mode's extension;
			// this needs an open MSSQLUtils.Connection.
			saveFileDialog.FileName = allowLauncher ? MSSQLUtils.Connection.Database + "_" + DateTime.Today.ToString("dd.MM.yyyy") + ".sbak": MSSQLUtils.Connection.Database + "_" + DateTime.Today.ToString("dd.MM.yyyy") + ".bak";

			if (saveFileDialog.ShowDialog() != true) return;
			this.path = saveFileDialog.FileName;

			//Проверка пути файла

			if (!CheckPath(this.path))
			{
				// The chosen path stays in this.path so the continue button can use it without
				// asking again.
				tab1.Visibility = Visibility.Collapsed;
				tab2.Visibility = Visibility.Visible;
				chanBt.Visibility = Visibility.Collapsed;
				contBt.Visibility = Visibility.Visible;
				return;
			}

			// Clearing Topmost lets the backup UI or DBAdmin appear above this window.
			Topmost = false;
			if (allowLauncher)
			{
				UpdaterBackup cP4 = new UpdaterBackup();
				// This call passes true where makeBackap passes false; otherwise the two launcher
				// paths match.
				cP4.CreateBackup(this.path, true, null, AppData.InstanceRegistry);
			}
			else
			{
				if (!UpdaterBackup.GetDbAdminPath(out var dbAdminPath))
				{
					MessageBox.Show(this, "Не найден файл DBAdmin.exe. Проверьте установку DBAdmin.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Hand);
					return;
				}

				string args = String.Format("-backup_db /file:\"{0}\" /not_add_file /show_form /file_udl:\"{1}default.udl\"", this.path, curDir);
				// UseShellExecute is true here but false in makeBackap.
				var info = new ProcessStartInfo(dbAdminPath, args) { UseShellExecute = true };
				Process process = Process.Start(info);
			}
			// doBackUp is set before Close so the Closed handler skips saving the postponement.
			doBackUp = true;
			Close();
		}

		/// <summary>
		/// Only drive roots are compared. With the system folder on C:\ and the program on D:\, a
		/// target E:\db.sbak passes, while C:\tmp\db.sbak or D:\x\db.sbak fails.
		/// </summary>
		private bool CheckPath(string ph)
		{
			DirectoryInfo dirWin = new DirectoryInfo(Environment.SystemDirectory);
			DirectoryInfo dirProgr = new DirectoryInfo(FileUtils.GetPath());
			DirectoryInfo dirChoice = new DirectoryInfo(new FileInfo(ph).Directory.ToString());

			return (dirWin.Root.ToString() != dirChoice.Root.ToString()) & (dirProgr.Root.ToString() != dirChoice.Root.ToString());
		}

		/// <summary>
		/// Runs from the warning tab after CheckPath rejected the path, and does not check it
		/// again.
		/// </summary>
		private void makeBackap(object sender, RoutedEventArgs e)
		{
			string curDir = FileUtils.GetPath();
			Topmost = false;
			if (allowLauncher)
			{
				UpdaterBackup cP4 = new UpdaterBackup();
				cP4.CreateBackup(this.path, false, null, AppData.InstanceRegistry);
			}
			else
			{
				if (!UpdaterBackup.GetDbAdminPath(out var dbAdminPath))
				{
					MessageBox.Show(this, "Не найден файл DBAdmin.exe. Проверьте установку DBAdmin.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Hand);
					return;
				}

				string args = String.Format("-backup_db /file:\"{0}\" /not_add_file /show_form /file_udl:\"{1}default.udl\"", this.path, curDir);
				var info = new ProcessStartInfo(dbAdminPath, args) { UseShellExecute = false };
				Process process = Process.Start(info);
			}
			doBackUp = true;
			Close();
		}

		private bool doBackUp = false;
		private void Window_Master_BackupOnRemovable_OnClosed(object sender, EventArgs e)
		{
			if (doBackUp) return;
			// Only a dismissed wizard with the box ticked stores today plus one month and saves
			// the properties.
			if (CheckBox_addmonth.IsChecked == true)
			{
				BrokerDataClasses.AppData.Properties.InterfaceProperty.DontShowBackUpOneMonth = DateTime.Today.AddMonths(1);
				BrokerDataClasses.PropertiesData.Save();
			}
		}
	}
}
