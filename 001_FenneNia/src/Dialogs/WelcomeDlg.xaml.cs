/*
 * WPF user control that meets IDialogBase with empty init, back and next hooks, so navigation
 * calls leave it unchanged.
 */
using System.Windows.Controls;
using FenneNia.Utils;

namespace FenneNia.Dialogs
{
    public partial class WelcomeDlg : UserControl, IDialogBase
    {
        public WelcomeDlg()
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
