/*
 * Shows the container sizes dictionary view model as a dialog, and closes with the result the view
 * model passes when it raises its close request.
 */
using Broker.GTD.R2.G31Components.ViewModels;

namespace Broker.GTD.R2.G31Components.Views {
    public partial class ContainerSizesDictionaryWindow {
        public ContainerSizesDictionaryWindow(ContainerSizesDictionaryViewModel viewModel) {
            this.DataContext = viewModel;
            viewModel.RequestCloseEvent += OnRequestClose;
            InitializeComponent();
        }

        /// <summary>
        /// The handler detaches itself before closing, so the view model no longer keeps a
        /// reference to this window.
        /// </summary>
        private void OnRequestClose(bool dialogResult) {
            if (this.DataContext is ContainerSizesDictionaryViewModel viewModel) {
                DialogResult = dialogResult;
                viewModel.RequestCloseEvent -= OnRequestClose;
                Close();
            }
        }
    }
}
