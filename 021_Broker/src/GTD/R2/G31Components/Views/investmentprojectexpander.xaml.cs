/*
 * User control that exposes an InvestmentGoodsIdDetails data source, a country-choosing callback
 * and a CharacterCasing setting as dependency properties. Clicking a hyperlink whose Tag holds a
 * Country opens no dialog here; it passes that Country to ChooseCountryCallback, and the host
 * decides what happens next.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using BrokerDataClasses.R2;
using BrokerDataClasses;

namespace Broker.GTD.R2.G31Components.Views
{
    /// <summary>
    /// Interaction logic for InvestmentProjectExpander.xaml
    /// </summary>
    public partial class InvestmentProjectExpander : UserControl
    {
        /// <summary>
        /// Receives the Country taken from the clicked hyperlink's Tag.
        /// </summary>
        public delegate void ChooseCountryDelegate(Country country);
        public static readonly DependencyProperty InvestmentDataSourceProperty =
            DependencyProperty.Register("InvestmentDataSource", typeof(InvestmentGoodsIdDetails),
            typeof(InvestmentProjectExpander), new PropertyMetadata(null));
        public static readonly DependencyProperty ChooseCountryCallbackProperty =
            DependencyProperty.Register("ChooseCountryCallback", typeof(ChooseCountryDelegate),
            typeof(InvestmentProjectExpander), new PropertyMetadata(null));

        public InvestmentGoodsIdDetails InvestmentDataSource
        {
            get { return (InvestmentGoodsIdDetails)GetValue(InvestmentDataSourceProperty); }
            set { SetValue(InvestmentDataSourceProperty, value); }
        }

        public ChooseCountryDelegate ChooseCountryCallback
        {
            get { return (ChooseCountryDelegate)GetValue(ChooseCountryCallbackProperty); }
            set { SetValue(ChooseCountryCallbackProperty, value); }
        }

        /// <summary>
        /// Defaults to Normal, so text is left as typed unless a host sets it.
        /// </summary>
        public static DependencyProperty CharacterCasingProperty
            = DependencyProperty.Register("CharacterCasing", typeof(CharacterCasing), typeof(InvestmentProjectExpander), new PropertyMetadata(CharacterCasing.Normal));
        public CharacterCasing CharacterCasing
        {
            get { return (CharacterCasing)GetValue(CharacterCasingProperty); }
            set { SetValue(CharacterCasingProperty, value); }
        }

        public InvestmentProjectExpander()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Ignores senders that are not Hyperlinks and Tags that are not Countries.
        /// </summary>
        void OnChooseCountryClicked(object sender, RoutedEventArgs e)
        {
            Hyperlink hyperlink = sender as Hyperlink;
            if (hyperlink != null)
            {
                Country country = hyperlink.Tag as Country;
                if (country != null)
                {
                    // If no callback is set, the click has no effect.
                    ChooseCountryCallback?.Invoke(country);
                }
            }
        }
    }
}
