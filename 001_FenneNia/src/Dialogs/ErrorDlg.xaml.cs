using System.Windows.Controls;
using FenneNia.Utils;

namespace FenneNia.Dialogs
{
    /// <summary>
    /// Last page after an error; points to the folder of the installation log.
    /// </summary>
    public partial class ErrorDlg : UserControl, IDialogBase
    {
        public ErrorDlg()
        {
            InitializeComponent();
        }

        public void InitDialog()
        {
            LogText.Text = "Подробности записаны в журнал установки: " + FileLogger.GetLogger().FilePath;
        }

        public void BackDialog()
        {
        }

        public void NextDialog()
        {
        }
    }
}
