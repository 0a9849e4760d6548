/*
 * Code-behind for a user control that holds pipeline goods details and tells its host when the
 * user picks a unit. The host supplies three dependency properties: the PipelineGoodsDetails to
 * show, a callback that receives the chosen Unit, and a character casing that defaults to Normal.
 * The click handler reads the Unit from the clicked Hyperlink's Tag and passes it to the callback.
 */
using BrokerDataClasses;
using BrokerDataClasses.R2;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Broker.GTD.R2.G31Components.Views
{
    /// <summary>
    /// Логика взаимодействия для TubeTransportInformationExpander.xaml
    /// </summary>
    public partial class TubeTransportInformationExpander : UserControl
    {
        public static readonly DependencyProperty TubeDataSourceProperty = DependencyProperty.Register(
            nameof(TubeDataSource),
            typeof(PipelineGoodsDetails),
            typeof(TubeTransportInformationExpander),
            new PropertyMetadata(null));

        public PipelineGoodsDetails TubeDataSource
        {
            get { return (PipelineGoodsDetails)GetValue(TubeDataSourceProperty); }
            set { SetValue(TubeDataSourceProperty, value); }
        }

        /// <summary>
        /// Exposing the callback as a dependency property lets the host bind a method to it instead
        /// of subscribing to an event.
        /// </summary>
        public delegate void ChooseUnitDelegate(Unit selectedUnit);

        public static readonly DependencyProperty ChooseUnitCallbackProperty = DependencyProperty.Register(
            nameof(ChooseUnitCallback),
            typeof(ChooseUnitDelegate),
            typeof(TubeTransportInformationExpander),
            new PropertyMetadata(null));

        public ChooseUnitDelegate ChooseUnitCallback
        {
            get { return (ChooseUnitDelegate)GetValue(ChooseUnitCallbackProperty); }
            set { SetValue(ChooseUnitCallbackProperty, value); }
        }

        public static DependencyProperty CharacterCasingProperty = DependencyProperty.Register(
            "CharacterCasing",
            typeof(CharacterCasing),
            typeof(TubeTransportInformationExpander),
            new PropertyMetadata(CharacterCasing.Normal));

        public CharacterCasing CharacterCasing
        {
            get { return (CharacterCasing)GetValue(CharacterCasingProperty); }
            set { SetValue(CharacterCasingProperty, value); }
        }


        #region Constructors

        public TubeTransportInformationExpander()
        {
            InitializeComponent();
        }

        #endregion Constructors

        private void OnChooseUnitClicked(object sender, RoutedEventArgs e)
        {
            // Clicks from anything other than a Hyperlink, or from a Hyperlink whose Tag is not a
            // Unit, are ignored. With no callback bound, the click also does nothing.
            if (!(sender is Hyperlink senderAsHyperlink))
                return;

            if (!(senderAsHyperlink.Tag is Unit selectedUnit))
                return;

            ChooseUnitCallback?.Invoke(selectedUnit);
        }
    }
}
