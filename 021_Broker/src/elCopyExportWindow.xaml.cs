/*
 * Dialog offering two follow-up actions passed in by the caller; each button closes the dialog
 * first and then runs its action.
 */
using System.Windows;
using System.Windows.Input;

namespace Broker
{
    public partial class ElCopyExportWindow
    {
        private readonly System.Action _runFLK;
        private readonly System.Action _exportDT;
        public ElCopyExportWindow(System.Action runFLK, System.Action exportDT)
        {
            InitializeComponent();
            _runFLK = runFLK;
            _exportDT = exportDT;
            // Clears any cursor override, so the dialog appears with the normal cursor.
            Mouse.OverrideCursor = null;
        }

        private void btnRunFLK_Click(object sender, RoutedEventArgs e)
        {
            // The window is closed before the action is invoked, so the action runs with the
            // dialog already gone.
            Close();
            _runFLK.Invoke();
        }

        private void btnExport_Click(object sender, RoutedEventArgs e)
        {
            Close();
            _exportDT.Invoke();
        }
    }
}
