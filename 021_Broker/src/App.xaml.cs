using BrokerDataClasses;
using CommonLib.NewLogin;
using System;
using System.Windows;

namespace Broker
{

    public partial class App : Application
    {
        /// <summary>
        /// Appends the message and source of each inner exception in turn, outermost first.
        /// </summary>
        private string CreateErrorMessage(string text, Exception e)
        {
            var message = text + "\n";
            message += e.Message;
            message += "\n" + e.Source;
            while (e.InnerException != null)
            {
                e = e.InnerException;

                message += "\n" + e.Message;
                message += "\n" + e.Source;
            }
            return message;
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            StartApp();
        }

        private void StartApp()
        {
            try
            {
                // Save object types from the assembly that holds GTD are registered before any
                // window is created.
                Core.SaveObjectTypeFactory.Load(new[] { typeof(BrokerDataClasses.GTD).Assembly });
                // The window services (dialogs, active window) are registered before the first NotifiableRibbonWindow is built.
                Bootstrap.RegisterDependecies(c => CommonLib.WpfDiModule.RegisterServices(c));
                // The login and the start page read the database: the connection from default.udl beside the
                // program is opened first; AppData.Dictionarys loads on its first read.
                Sector.Core.MSSQLUtils.Connect();
                // The print templates: the Reports folder beside the program.
                AppData.LoadReport();

                MainWindow mw = new MainWindow("");

                var model = new MainLoginWindowViewModel(
                    new CommonLib.NewLogin.Helpers.LoginContextService(
                        Bootstrap.Container.Resolve<BrokerDataClasses.Service.ILegacyUserService>(), 
                        Bootstrap.Container.Resolve<BrokerDataClasses.Personalization.IRemoteUserService>()));
                // Not awaited: the login dialog opens while initialization may still be running.
                model.InitializeAsync();
                var v2 = new MainLoginWindowView(model);
                var web = v2.ShowDialog();
                if (web == true)
                {
                    // The start page was built before the login: it is built again for the user now signed in
                    // (a user of the Portal gets the personal one).
                    mw.ReloadStartPage();
                    mw.Show();
                    // An exception escaping the dispatcher loop is reported and the loop
                    // restarted, so one failure does not end the session; only a normal exit
                    // breaks out.
                    while (true)
                    {
                        try
                        {
                            System.Windows.Threading.Dispatcher.Run();
                            break;
                        }
                        catch (Exception exception)
                        {
                            CommonLib.SendErrorWindow.ShowError("Произошла ошибка", exception);
                        }
                    }
                }
                // Also reached when the login dialog is cancelled, so the app ends without showing
                // the main window.
                Shutdown();
            }
            catch (Exception err)
            {
                CommonLib.SendErrorWindow.ShowError("Произошла ошибка", err);
                Shutdown();
            }
        }
    }
}
