/*
 * Shows the system details kept in the ProgramInfo it is given: OS, CLR and SQL versions, and a
 * list of installed files. OK closes it.
 */
using System.Windows;
using BrokerDataClasses;

namespace Broker
{
    /// <summary>
    /// Окно для вывода дополнительной информации о программе
    /// </summary>
    public partial class AdditionalAboutWindow : Window
    {
        public AdditionalAboutWindow(ProgramInfo programInfo)
        {
            InitializeComponent();

            this.txtOSVersion.Text = programInfo.OSVersion;
            this.txtCLRVersion.Text = programInfo.CLRVersion;
            this.txtSQLVersion.Text = programInfo.SQLVersion;

            // The list is bound straight to the collection the caller supplied.
            this.lbFiles.ItemsSource = programInfo.InstalledFiles;
        }

        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
