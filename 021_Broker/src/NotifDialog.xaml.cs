/*
 * Dialog that asks which of Excel and Word output to produce and shows the current mask from
 * DTProperty.OpisMask; callers read bexcel and bword after it closes.
 */
using System.Windows;
using static BrokerDataClasses.AppData.Properties;

namespace Broker
{
    /// <summary>
    /// Interaction logic for NotifDialog.xaml
    /// </summary>
    public partial class NotifDialog : Window
    {
        /// <summary>
        /// These hold the constructor's values until the OK button replaces them with the checkbox
        /// states.
        /// </summary>
        public bool bexcel = true;
        public bool bword = true;

        public NotifDialog(bool excel, bool word)
        {
            InitializeComponent();
            bexcel = excel;
            bword = word;
            xExcel.IsChecked = excel;
            xWord.IsChecked = word;
            Error.Visibility = Visibility.Hidden;
            tb_OpisMask.EditValue = DTProperty.OpisMask;
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            bexcel = xExcel.IsChecked.Value;
            bword = xWord.IsChecked.Value;
            // At least one format must stay selected; otherwise the error text appears and the
            // dialog stays open.
            if (!bexcel && !bword)
            {
                Error.Visibility = Visibility.Visible;
                return;
            }
            Error.Visibility = Visibility.Hidden;
            NotifDialogwin.Close();
        }

        private void Hyperlink_OnClick(object sender, RoutedEventArgs e)
        {
            fmProperties frm = new fmProperties();
            frm.ShowDialog();
        }
    }
}
