using System;
using System.IO;
using System.Reflection;
using System.Windows;
using BaseDict;
using BrokerDataClasses;
using Sector.Core;

namespace SprEditor
{
    /// <summary>
    /// Логика взаимодействия для App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// The dictionaries load from SQL Server when created, so the connection from default.udl
        /// beside the program is opened and AppData.Dictionarys filled before MainWindow.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            try
            {
                MSSQLUtils.Connect(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "default.udl"));
                // Set first, so the first read doesn't load them a second time. Their windows and
                // edit dialogs are Broker's.
                Assembly dialogs = typeof(Broker.SprDlg.DlgRegime).Assembly;
                AppData.Dictionarys = new DictionaryList();
                AppData.Dictionarys.Load(typeof(AppData).Assembly, dialogs);
                // The country dictionary lives in its own assembly (Discionary).
                var countries = new DictionaryList();
                countries.Load(typeof(BrokerDataClasses.Spr.sprCountry).Assembly, dialogs);
                AppData.Dictionarys.AddRange(countries);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                Shutdown();
                return;
            }
            base.OnStartup(e);
        }
    }
}
