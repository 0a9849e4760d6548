/*
 * Catches exceptions that escape the dispatcher or unobserved tasks and shows each one as a
 * message box followed by the wizard's error step. The static flags are shared with MainWindow.
 * Setting IsExceptionCancel here makes its cancel step skip the confirmation question and
 * suppresses the shortcut warning on exit.
 */
using FenneNia.Dialogs;
using FenneNia.Utils;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace FenneNia
{
	public partial class App
	{
		public static bool IsExceptionCancel { get; set; }

		public static bool IsShortcutCreated { get; set; }

		public static bool IsInstallationStarted { get; set; }

		protected override void OnStartup(StartupEventArgs e)
		{
			IsExceptionCancel = false;
			DispatcherUnhandledException += App_DispatcherUnhandledException;
			TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;
		}

		private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
		{
			// Marking the exception handled keeps the application running, so the error step can
			// replace the current one.
			e.Handled = true;
			ShowException(e.Exception);
		}

		private void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
		{
			e.SetObserved();
			ShowException(e.Exception);
		}

		public static void ShowException(Exception ex)
		{
			IsExceptionCancel = true;
			// Runs on the UI thread because the task handler may be raised from another thread.
			// Invoke blocks the caller until the message box is closed and the error step is in
			// place.
			Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(delegate
			{
				MessageBox.Show(ex.Message, "Установка ИС «АСТАНА-1»", MessageBoxButton.OK, MessageBoxImage.Hand);
				MainWindow mainWindow = Application.Current.MainWindow as MainWindow;
				if (mainWindow != null)
				{
					mainWindow.CurrentDlg = DialogsEnum.Error;
					ErrorDlg errorDlg = new ErrorDlg();
					mainWindow.ContentPlace.Children.Clear();
					mainWindow.ContentPlace.Children.Add(errorDlg);
					((IDialogBase)errorDlg).InitDialog();
					mainWindow.NextButton.Content = "Готово";
					mainWindow.NextButton.IsEnabled = true;
					mainWindow.PrevButton.IsEnabled = false;
					mainWindow.CancelButton.IsEnabled = false;
				}
			}));
		}
	}
}
