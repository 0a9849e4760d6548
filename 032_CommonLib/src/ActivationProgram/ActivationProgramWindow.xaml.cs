/*
 * Hosts the license activation pages in a modal window and closes that window on its own once a
 * hardware key is detected. Start builds the window with the code-entry page and then blocks in
 * ShowDialog. Pages are swapped by replacing borderContent.Child, and each page gets a
 * back-reference to the window. While the window is loaded, a DeviceChangeWatcher calls
 * OnDeviceChanged; the Closed handler disposes the watcher.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using BrokerDataClasses;
using CommonLib.ActivationProgram.Pages;
using STS.Info;

namespace CommonLib.ActivationProgram
{
	public partial class ActivationProgramWindow : Window
	{
		private static readonly TimeSpan DeviceChangeDebounce = TimeSpan.FromSeconds(2);
		private DeviceChangeWatcher deviceWatcher;

		public ActivationProgramWindow()
		{
			InitializeComponent();

			Loaded += ActivationProgramWindow_Loaded;
			Closed += ActivationProgramWindow_Closed;
		}

		private void ActivationProgramWindow_Loaded(object sender, RoutedEventArgs e)
		{
			// The watcher is created on Loaded, not in the constructor, and receives
			// OnDeviceChanged together with a two-second interval.
			deviceWatcher = new DeviceChangeWatcher(OnDeviceChanged, DeviceChangeDebounce);
			deviceWatcher.Attach(this);
		}

		private async void OnDeviceChanged()
		{
			// The key probe runs on the thread pool so the window stays responsive. Close runs
			// after the await, on the context that invoked the handler.
			var keyPresent = await Task.Run(() => HaspKeyPresence.AnyKeyPresent());
			if (!keyPresent)
				return;

			Close();
		}

		private void ActivationProgramWindow_Closed(object sender, EventArgs e)
		{
			deviceWatcher?.Dispose();
			deviceWatcher = null;
		}

		public static void Start()
		{
			CreateWindow(false);
		}

		private static void CreateWindow(bool isSuaccessful)
		{
			ActivationProgramWindow window = null;

			try
			{
				window = new ActivationProgramWindow();

				if (isSuaccessful)
				{
					window.ShowActivationSuccessfulPage();
				}
				else
				{
					window.ShowActivateByCodePage();
				}
			}
			catch
			{
				throw;
			}

			if (window != null)
			{
				window.ShowDialog();
			}
		}

		public void ShowActivateByCodePage()
		{
			borderContent.Child = new ActivateByCode
			{
				ActivationProgramWindow = this
			};
		}

		public void ShowActivationSuccessfulPage()
		{
			ActivationSuccessful page = new ActivationSuccessful
			{
				ActivationProgramWindow = this
			};
			// Requires AppData.ActiveKey with its Profile and Workplace set, otherwise a
			// NullReferenceException is thrown. The end date is shown as day, month and four-digit
			// year separated by dots.
			page.txtDaysLeft.Text = AppData.ActiveKey.DaysLeftStr;
			page.txtEndDate.Text = AppData.ActiveKey.StopDate.ToString("dd.MM.yyyy");
			page.txtLicType.Text = AppData.ActiveKey.LicenseTypeStr;
			page.txtWorkplace.Text = AppData.ActiveKey.Profile.Workplace.Number;

			borderContent.Child = page;
		}
	}
}
