/*
 * An expander that exposes energy transfer details and a unit-selection callback as bindable
 * dependency properties. Clicking a hyperlink whose Tag holds a Unit passes that unit to the
 * callback.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using BrokerDataClasses;
using BrokerDataClasses.R2;

namespace Broker.GTD.R2.G31Components.Views {
    public partial class EnergyAmountExpander {
        public static readonly DependencyProperty EnergyDataSourceProperty = DependencyProperty.Register(
            "EnergyDataSource", typeof(ElectricPowerTransferDetails), typeof(EnergyAmountExpander), new PropertyMetadata(null));

        public ElectricPowerTransferDetails EnergyDataSource {
            get { return (ElectricPowerTransferDetails)GetValue(EnergyDataSourceProperty); }
            set { SetValue(EnergyDataSourceProperty, value); }
        }

        /// <summary>
        /// The callback is a bindable property, so the owner supplies the handler through a binding
        /// instead of subscribing to an event.
        /// </summary>
        public static readonly DependencyProperty ChooseUnitCallbackProperty = DependencyProperty.Register(
            "ChooseUnitCallback", typeof(ChooseUnitDelegate), typeof(EnergyAmountExpander), new PropertyMetadata(null));

        public delegate void ChooseUnitDelegate(Unit selectedUnit);

        public ChooseUnitDelegate ChooseUnitCallback {
            get { return (ChooseUnitDelegate)GetValue(ChooseUnitCallbackProperty); }
            set { SetValue(ChooseUnitCallbackProperty, value); }
        }

        public EnergyAmountExpander() {
            InitializeComponent();
        }

        /// <summary>
        /// Clicks from hyperlinks without a Unit in their Tag are ignored, and so are clicks made
        /// while no callback is set.
        /// </summary>
        private void OnChooseUnitClicked(object sender, RoutedEventArgs e) {
            if (sender is Hyperlink hyperlink && hyperlink.Tag is Unit unit) {
                ChooseUnitCallback?.Invoke(unit);
            }
        }
    }
}
