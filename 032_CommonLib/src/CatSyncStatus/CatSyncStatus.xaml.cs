/*
 * A user control that halts its alert animation and opens a modal CatSyncWindow, centred over the
 * window in Owner, when ShowWindowCommand runs. StopBlinking puts the alert ellipse into the
 * Stopped visual state and stops the storyboard if it exists, so it can also be called from
 * outside.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BrokerDataClasses;
using Cat.Desktop.SDK.Services;

namespace CommonLib.CatSyncStatus
{
    public partial class CatSyncStatus : UserControl
    {
        public ICommand ShowWindowCommand { get; }

        /// <summary>
        /// Each sync status host sets this to its own window right after creating the control, and
        /// the sync dialog uses it as its owner.
        /// </summary>
        public Window Owner { get; set; }

        public CatSyncStatus()
        {
            InitializeComponent();
            ShowWindowCommand = new RelayCommand(execute: ExecuteShowWindow);
        }

        private void ExecuteShowWindow(object parameter)
        {
            // The animation is stopped before the dialog opens because ShowDialog blocks until the
            // dialog is closed.
            StopBlinking();

            var syncW = new CatSyncWindow(failureType: null)
            {
                Owner                = Owner,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
            };
            syncW.ShowDialog();
        }

        public void StopBlinking()
        {
            VisualStateManager.GoToElementState(stateGroupsRoot: catSyncAlertEllipse,
                                                stateName: nameof(Stopped),
                                                useTransitions: true);
            sbCatSyncAlert?.Stop();
        }
    }
}
