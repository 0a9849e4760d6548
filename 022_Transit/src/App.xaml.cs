using System;
using System.Windows;
using CommonLib;

namespace Transit
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // Any argument skips the setup check. The restart below passes "-noUpdate", so the
            // restarted process does not run setup again.
            if (e.Args.Length != 0)
            {
                StartApp();
                return;
            }

            // After a new version is installed, the process starts a fresh copy of itself and
            // exits, so the new files are the ones that run.
            if (ClientDB.setup.Setup() == ClientDB.setup.SetupResult.NewVersion)
            {
                System.Diagnostics.Process.Start(System.Windows.Application.ResourceAssembly.Location, "-noUpdate");
                Shutdown();
                return;
            }
            StartApp();
        }

        private void StartApp()
        {
            try
            {
                // The login and the lists read the database: the connection from default.udl beside the
                // program is opened first (from 025 the manager's connection is used).
                Sector.Core.MSSQLUtils.Connect();
                // The print templates: the Reports folder beside the program.
                BrokerDataClasses.AppData.LoadReport();

                // The main window is created before login. If login is cancelled, the window is
                // never shown.
                MainWindow frm = new MainWindow();

                dlgLogin dlgLogin = new dlgLogin();
                if (dlgLogin.ShowDialog() == true)
                {
                    frm.Show();
                    // This blocks until the dispatcher frame ends. The Shutdown below then runs
                    // both after the window closes and after a cancelled login.
                    System.Windows.Threading.Dispatcher.Run();
                }

                Shutdown();
            }
            catch (Exception exception)
            {
                // Only the exception message is shown.
                MessageBox.Show("Произошла неизвестная ошибка\n" + exception.Message);
                Shutdown();
            }
        }
    }
}
