using System.Windows;
using Broker.GTD.R2.G44Components;

namespace Broker
{
    /// <summary>
    /// The autofill of the document feature of box 44 for a declaration of resolution 1: the same
    /// operations as for resolution 2 (WinAutoFillR2ViewModel over the declaration's goods);
    /// closed with true when the operation finished.
    /// </summary>
    public partial class WinAutoFill : Window
    {
        public WinAutoFill(BrokerDataClasses.GTD gtd)
        {
            var viewModel = new WinAutoFillR2ViewModel(gtd);
            DataContext = viewModel;

            InitializeComponent();

            viewModel.RequestCloseEvent += dialogResult =>
            {
                DialogResult = dialogResult;
                Close();
            };
        }
    }
}
