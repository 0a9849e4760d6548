/*
 * Code-behind for a view whose data context is the view model passed to the constructor. While the
 * view is loaded, a change to the print setting "AllowLowerCase" makes the view model reapply
 * character casing. On unload the view stops listening and recalculates the goods condition's
 * string value. The button returns to the previous layer, and field validation is passed to the
 * view model's command.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using BrokerDataClasses;
using DevExpress.Xpf.Editors;
using Broker.GTD.R2.G31Components.ViewModels;


namespace Broker.GTD.R2.G31Components
{
    /// <summary>
    /// Логика взаимодействия для eGoodsConditions_r2.xaml
    /// </summary>
    public partial class eGoodsConditions_r2
    {
        public eGoodsConditions_r2(eGoodsConditionsR2ViewModel viewModel)
        {
            InitializeComponent();

            DataContext = viewModel;

            // This subscription is removed again in EG31_Unloaded.
            AppData.Properties.PrintProperty.PropertyChanged += PrintProperty_PropertyChanged;

            Unloaded += EG31_Unloaded;
        }

        void PrintProperty_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "AllowLowerCase")
            {
                var vm = (eGoodsConditionsR2ViewModel)DataContext;
                vm.SetCharacterCasing();
            }
        }

        private void EG31_Unloaded(object sender, RoutedEventArgs e)
        {
            AppData.Properties.PrintProperty.PropertyChanged -= PrintProperty_PropertyChanged;
            (DataContext as eGoodsConditionsR2ViewModel)?.GoodsCondition?.ReCalcStringValue();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            (Tag as LayerManager).BackLayer(Panel.GetZIndex(this));
            (Tag as LayerManager).LastLayerTypeName = "";
        }

        private void TextEdit_Validate(object sender, ValidationEventArgs e)
        {
            var vm = DataContext as eGoodsConditionsR2ViewModel;
            // The command receives the validation event args, so it can mark the entered code
            // invalid; without a command nothing is checked.
            if (vm != null && vm.ValidateTNVEDCodeCommand != null && vm.ValidateTNVEDCodeCommand.CanExecute(e))
            {
                vm.ValidateTNVEDCodeCommand.Execute(e);
            }
        }
    }
}
