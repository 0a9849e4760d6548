using System.Windows;
using System.Windows.Controls;
using Broker.GTD.R2.G33Components.ViewModels;

namespace Broker.GTD.R2.G33Components.Views
{
    /// <summary>
    /// Box 33.3 panel of resolution 2: GTIN and NTIN codes; the marking is saved into the goods item when the panel closes.
    /// </summary>
    public partial class G33_3_R2 : UserControl
    {
        private readonly G33_3_R2ViewModel fViewModel;

        public G33_3_R2(G33_3_R2ViewModel viewModel)
        {
            fViewModel = viewModel;
            DataContext = viewModel;
            InitializeComponent();
        }

        public UIElement DefaultElement
        {
            get { return eGtin; }
        }

        private void bImport_Click(object sender, RoutedEventArgs e)
        {
            fViewModel.Import();
        }

        private void bBack_Click(object sender, RoutedEventArgs e)
        {
            (Tag as LayerManager).BackLayer(Panel.GetZIndex(this));
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            eNtins.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
            fViewModel.Save();
        }
    }
}
