/*
 * Shows the name and description of the report passed to the constructor; OK just closes the
 * window.
 */
using System.Windows;
using System.Windows.Controls;
using BrokerDataClasses;
using BrokerDataClasses.Reports;

namespace Broker
{
    /// <summary>
    /// Логика взаимодействия для ReportInfoDlg.xaml
    /// </summary>
    public partial class ReportInfoDlg : Window
    {
        public ReportInfoDlg(ReportInfo report)
        {
            InitializeComponent();
            // The report must not be null; its Name and Description are read at once.
            txtName.Text = report.Name;
            eDescription.Text = report.Description;
        }

        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
