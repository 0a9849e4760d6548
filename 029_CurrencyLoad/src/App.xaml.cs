using System;
using System.IO;
using System.Windows;
using System.Windows.Threading;
using Sector.Core;

namespace CurrencyLoad
{
    /// <summary>
    ///     Логика взаимодействия для App.xaml
    /// </summary>
    public partial class App : Application
    {
        private readonly SessionManager session = new SessionManager();

        /// <summary>
        /// MainWindow builds the connector on MSSQLUtils.Connection, so the connection from
        /// default.udl beside the program is opened before it.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            try
            {
                session.Connect(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "default.udl"));
                MSSQLUtils.Connection = session.Connection;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK);
                Shutdown();
                return;
            }
            base.OnStartup(e);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            session.Dispose();
            base.OnExit(e);
        }
    }
}
