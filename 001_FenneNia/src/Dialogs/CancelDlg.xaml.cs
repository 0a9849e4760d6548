using System.Windows.Controls;
using FenneNia.Utils;

namespace FenneNia.Dialogs
{
    /// <summary>
    /// Last page after the user cancels; it only says so.
    /// </summary>
    public partial class CancelDlg : UserControl, IDialogBase
    {
        public CancelDlg()
        {
            InitializeComponent();
        }

        public void InitDialog()
        {
        }

        public void BackDialog()
        {
        }

        public void NextDialog()
        {
        }
    }
}
