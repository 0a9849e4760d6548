using System.Windows.Controls;
using FenneNia.Utils;

namespace FenneNia.Dialogs
{
    /// <summary>
    /// Last page after a successful installation; MainWindow.CheckStateButton turns the buttons
    /// to "Готово".
    /// </summary>
    public partial class ExitDlg : UserControl, IDialogBase
    {
        private readonly MainWindow mainWindow;

        public ExitDlg(MainWindow mainWindow)
        {
            InitializeComponent();
            this.mainWindow = mainWindow;
        }

        public void InitDialog()
        {
            mainWindow.NextButton.IsEnabled = true;
        }

        public void BackDialog()
        {
        }

        public void NextDialog()
        {
        }
    }
}
