using System;
using System.Windows;
using DevExpress.Xpf.Core;
using sdoc_lib;

namespace ExpImpMaster
{
    /// <summary>
    /// ExpImpMaster.exe [/Connection="..."]: the launcher passes its connection; started by hand it
    /// reads default.udl beside the program.
    /// </summary>
    public partial class App : Application
    {
        private void App_Startup(object sender, StartupEventArgs e)
        {
            LibraryManager manager;
            try
            {
                manager = MasterStart.Connect(AppDomain.CurrentDomain.BaseDirectory, e.Args);
            }
            catch (Exception ex)
            {
                DXMessageBox.Show(ex.Message, "Мастер экспорта/импорта", MessageBoxButton.OK, MessageBoxImage.Error);
                Shutdown(1);
                return;
            }
            new MainWindow(manager).Show();
        }
    }
}
