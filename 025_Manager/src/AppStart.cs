using System;
using System.Threading.Tasks;
using System.Windows;
using BrokerDataClasses;
using BrokerDataClasses.Personalization;
using BrokerDataClasses.Service;
using CommonLib.NewLogin;
using CommonLib.NewLogin.Helpers;

namespace Manager
{
	/// <summary>
	/// The end of the launcher's start: the user logs in, then the prepared window is shown.
	/// </summary>
	public static class AppStart
	{
		/// <summary>
		/// Shows the login dialog and then the window; a cancelled login or a failure ends the
		/// program. Later errors on the UI thread are reported and the program goes on.
		/// </summary>
		public static Task Start(Application app, Window window)
		{
			try
			{
				// The print templates of every module: the Reports folder beside the program.
				AppData.LoadReport();
				var model = new MainLoginWindowViewModel(
					new LoginContextService(
						Bootstrap.Container.Resolve<ILegacyUserService>(),
						Bootstrap.Container.Resolve<IRemoteUserService>()));
				// Not awaited: the login dialog opens while initialization may still be running.
				model.InitializeAsync();
				var login = new MainLoginWindowView(model);
				if (login.ShowDialog() != true)
				{
					app.Shutdown();
					return Task.CompletedTask;
				}

				app.DispatcherUnhandledException += (sender, e) =>
				{
					CommonLib.SendErrorWindow.ShowError("Произошла ошибка", e.Exception);
					e.Handled = true;
				};
				app.MainWindow = window;
				window.Show();
				window.Activate();
			}
			catch (Exception err)
			{
				CommonLib.SendErrorWindow.ShowError("Произошла ошибка", err);
				app.Shutdown();
			}
			return Task.CompletedTask;
		}
	}
}
