/*
 * Drives a step-by-step install wizard. Dialogs is a stack of the step controls shown so far; its
 * last entry is the one displayed in ContentPlace, and CurrentDlg names that step. Next pushes the
 * step one value above CurrentDlg, and Prev pops back to the earlier instance still held in the
 * stack. Cancel and error both finish by leaving only a "Готово" button, whose click shuts the
 * application down.
 */
using FenneNia.Dialogs;
using FenneNia.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace FenneNia
{
	public partial class MainWindow : Window
	{
		public DialogsEnum CurrentDlg;

		public List<UserControl> Dialogs;

		public MainWindow()
		{
			InitializeComponent();
			Dialogs = new List<UserControl>();
			CreateNextDialog(DialogsEnum.Welcome);
			PrevButton.IsEnabled = false;
			CancelButton.IsEnabled = false;
			NextButton.IsEnabled = true;
			CancelButton.IsEnabled = true;
			base.Cursor = Cursors.Arrow;
		}

		private void Window_Closing(object sender, CancelEventArgs e)
		{
			// Closing is allowed only once the wizard shows "Готово"; otherwise the cancel
			// confirmation runs instead, unless Cancel is off while the steps run.
			if (!((string)NextButton.Content == "Готово"))
			{
				e.Cancel = true;
				if (CancelButton.IsEnabled)
					CloseFormShow();
			}
		}

		/// <summary>
		/// Without forceQuit, this asks for confirmation unless an error is being handled.
		/// Resetting the flag makes a later cancel ask again.
		/// </summary>
		private void CloseFormShow(bool forceQuit = false)
		{
			if (!forceQuit && !App.IsExceptionCancel)
			{
				if (MessageBox.Show("Действительно отменить установку ИС «АСТАНА-1»", "Установка ИС «АСТАНА-1»", MessageBoxButton.YesNo) != MessageBoxResult.Yes)
				{
					return;
				}
			}
			App.IsExceptionCancel = false;
			UserControl userControl = new CancelDlg();
			ContentPlace.Children.Clear();
			ContentPlace.Children.Add(userControl);
			(userControl as IDialogBase).InitDialog();
			NextButton.Content = "Готово";
			NextButton.IsEnabled = true;
			PrevButton.IsEnabled = false;
			CancelButton.IsEnabled = false;
		}

		public void CancelButton_Click(object sender, RoutedEventArgs e)
		{
			CloseFormShow();
		}

		private void PrintButton_Click(object sender, RoutedEventArgs e)
		{
		}

		private void PrevButton_Click(object sender, RoutedEventArgs e)
		{
			// With one step left there is nothing to go back to, so only the button is disabled.
			if (Dialogs.Count <= 1)
			{
				PrevButton.IsEnabled = false;
				return;
			}
			(Dialogs[Dialogs.Count - 1] as IDialogBase)?.BackDialog();
			Dialogs.RemoveAt(Dialogs.Count - 1);
			ContentPlace.Children.Clear();
			CurrentDlg--;
			CheckStateButton();
			UserControl userControl = Dialogs[Dialogs.Count - 1];
			if (userControl is IDialogBase)
			{
				ContentPlace.Children.Add(userControl);
			}
		}

		private void NextButton_Click(object sender, RoutedEventArgs e)
		{
			// On the first step, an existing install and a declined reinstall switch to the cancel
			// step, which sets the button to "Готово". The check below then shuts the application
			// down in the same click.
			if (Dialogs.Count <= 1 && InstallHelper.CheckLorlavioInstalled() && MessageBox.Show("На вашем компьютере уже установлена ИС «АСТАНА-1»\r\n\r\nХотите переустановить?", "Установка ИС «АСТАНА-1»", MessageBoxButton.YesNo) != MessageBoxResult.Yes)
			{
				CloseFormShow(forceQuit: true);
			}
			if ((string)NextButton.Content == "Готово")
			{
				if (!App.IsShortcutCreated && App.IsInstallationStarted && !App.IsExceptionCancel)
				{
					MessageBox.Show("Не удалось создать ярлык ИС «АСТАНА-1» на рабочем столе.\r\n\r\nВы можете запустить программу с помощью утилиты Configure Java.\r\n\r\nЯрлык будет создан автоматически при первом запуске программы", "Установка ИС «АСТАНА-1»", MessageBoxButton.OK, MessageBoxImage.Exclamation);
				}
				Application.Current.Shutdown();
				return;
			}
			// Depends on the enum's order: the next step is the value one above the current one.
			DialogsEnum dialogsEnum = CurrentDlg + 1;
			CreateNextDialog(dialogsEnum);
		}

		private void CheckStateButton()
		{
			PrevButton.IsEnabled = CurrentDlg != DialogsEnum.Welcome;
			if (CurrentDlg == DialogsEnum.Exit)
			{
				PrevButton.IsEnabled = false;
				NextButton.Content = "Готово";
				CancelButton.IsEnabled = false;
			}
		}

		public void CreateNextDialog(DialogsEnum newDialog)
		{
			UserControl userControl = null;
			switch (newDialog)
			{
			case DialogsEnum.Welcome:
				userControl = new WelcomeDlg();
				break;
			case DialogsEnum.Progress:
				userControl = new ProgressDlg(this);
				break;
			case DialogsEnum.Exit:
				userControl = new ExitDlg(this);
				break;
			default:
				throw new Exception("Не определен параметр DialogsEnum");
			}
			if (userControl == null)
			{
				return;
			}
			// The step being left gets NextDialog first. CurrentDlg is set before CheckStateButton
			// so the buttons match the new step, and InitDialog runs only once the control is
			// displayed.
			if (Dialogs.Count > 0)
			{
				(Dialogs[Dialogs.Count - 1] as IDialogBase)?.NextDialog();
			}
			CurrentDlg = newDialog;
			Dialogs.Add(userControl);
			ContentPlace.Children.Clear();
			ContentPlace.Children.Add(Dialogs[Dialogs.Count - 1]);
			CheckStateButton();
			(userControl as IDialogBase).InitDialog();
		}
	}
}
