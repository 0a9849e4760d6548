/*
 * Builds a CurrencyConnector on the shared MSSQLUtils.Connection and puts the view returned by its
 * ShowDialog into the xContent panel. The connector is disposed when the window closes.
 */
using System.Data.SqlClient;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using CurrencyExtension;
using CurrencyLibrary;
using CurrencyLibrary.Model;
using CurrencyLoad.Properties;
using ProxySettingsProvider;
using Sector.Core;

namespace CurrencyLoad
{
    /// <summary>
    ///     Логика взаимодействия для MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        private Languages _languages = new Languages();

        public MainWindow()
        {
            InitializeComponent();

            #region Сообщения

            _languages = null;

            #endregion

            Proxy proxy = new Proxy();
            // MSSQLUtils.Connection must already be set; App.OnStartup assigns it before
            // base.OnStartup creates this window.
            Connector = new CurrencyConnector(MSSQLUtils.Connection, 
                proxy, 
                new RequestCountryProgram());
            // The returned element is added to a panel of this window, so it is shown inside the
            // window rather than on its own.
            xContent.Children.Add(Connector.GetCurrencyConnector().ShowDialog());
        }

        private CurrencyConnector Connector { get; set; }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Only the connector is released here; the SQL connection belongs to the
            // SessionManager and is disposed at application exit.
            Connector.Dispose();
            base.OnClosing(e);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
