/*
 * Modal dialog for restoring a version, whose title and mode are bindable properties with change
 * notification. Continue sets DialogResult to true and closes the window. Cancel only closes it,
 * so ShowDialog returns false.
 */
using BrokerDataClasses;
using System.ComponentModel;
using System.Windows;

namespace Broker.DocCloud
{
    /// <summary>
    /// Interaction logic for VersionBranchWindow.xaml
    /// </summary>
    public partial class VersionBranchWindow : Window, INotifyPropertyChanged
    {
        #region Fields

        string _windowTitle;
        VersionBranchMode _branchMode;

        #endregion

        #region Properties

        public string WindowTitle
        {
            get { return _windowTitle; }
            set
            {
                // Skipping equal values avoids raising notifications that change nothing.
                if (_windowTitle == value)
                    return;

                _windowTitle = value;
                OnPropertyChanged(nameof(WindowTitle));
            }
        }

        public VersionBranchMode BranchMode
        {
            get { return _branchMode; }
            set
            {
                if (_branchMode == value)
                    return;

                _branchMode = value;
                OnPropertyChanged(nameof(BranchMode));
                // SaveUnsaved is derived from BranchMode, so its change must be raised here too,
                // or bindings to it would go stale.
                OnPropertyChanged(nameof(SaveUnsaved));
            }
        }

        public bool SaveUnsaved
        {
            get { return BranchMode == VersionBranchMode.SaveUnsaved; }
        }

        public RelayCommand CancelCommand { get; private set; }

        public RelayCommand ContinueCommand { get; private set; }

        #endregion

        #region Constructor

        public VersionBranchWindow(int versionFrom)
        {
            // Set before InitializeComponent, so the bindings created there read these initial
            // values; no handler is attached yet, and the notifications go nowhere.
            WindowTitle = string.Format("Восстановление версии {0}", versionFrom);
            BranchMode = VersionBranchMode.SaveUnsaved;

            CancelCommand = new RelayCommand(o => { Close(); });
            ContinueCommand = new RelayCommand(o => { DialogResult = true; Close(); });

            InitializeComponent();
        }

        #endregion

        #region INotifyPropertyChanged impl

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        #endregion
    }
}
