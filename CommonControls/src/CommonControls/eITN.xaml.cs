/*
 * Edits a participant's taxpayer numbers, with the captions and bound properties chosen by
 * country. A new DataSource becomes the DataContext of root, so the binding paths set by SetView
 * resolve against it. The constructor applies the program's country, and SetView can switch it
 * later. The RNN caption link and OpenRuSpr open the participants directory on the owner of the
 * numbers. Enter commits the typed value and moves focus on.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using BaseDict;
using BrokerDataClasses;

namespace Broker.CommonControls
{
    /// <summary>
    /// Editor of a participant's taxpayer numbers (DataSource: an ITN). SetView chooses the
    /// numbering: Kazakhstan - RNN and BIN/IIN, Russia - INN and KPP, Belarus - UNP. The RNN
    /// caption is a link to the participants directory unless RnnAsLink is off.
    /// </summary>
    public partial class eITN : UserControl
    {
        /// <summary>
        /// Two-way by default. Each new value is copied to root.DataContext, which is where the
        /// paths bound in SetView are read.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty = DependencyProperty.Register("DataSource", typeof(object), typeof(eITN),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((eITN)d).root.DataContext = e.NewValue));

        /// <summary>
        /// Kept so that SetView can reapply the link state after changing the caption.
        /// </summary>
        private bool fRnnAsLink = true;

        public eITN()
        {
            InitializeComponent();
            // Runs after InitializeComponent, because SetView uses the named elements it creates.
            SetView(AppData.CountryProgram);
        }

        public object DataSource
        {
            get { return GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }

        public bool RnnAsLink
        {
            get { return fRnnAsLink; }
            set
            {
                fRnnAsLink = value;
                // Exactly one of linkRNN and runRNNText shows the caption. When set to false,
                // runRNNText takes the caption's text as it is at that moment.
                linkRNN.Inlines.Clear();
                if (value)
                {
                    linkRNN.Inlines.Add(runRNN);
                }
                runRNNText.Text = value ? string.Empty : runRNN.Text;
            }
        }

        /// <summary>
        /// Shows the numbers of the given country and binds them to the ITN fields.
        /// </summary>
        public void SetView(CountryProgram country)
        {
            // These defaults serve Kazakhstan and any country other than Russia and Belarus.
            string first = "RNN", second = "BIN";
            string firstCaption = "РНН", secondCaption = "БИН/ИИН";
            if (country == CountryProgram.Russian)
            {
                first = "RuIIN";
                second = "KPP";
                firstCaption = "ИНН";
                secondCaption = "КПП";
            }
            else if (country == CountryProgram.Belarus)
            {
                first = "BIN";
                // A null second property hides the second editor and its caption and unbinds it.
                second = null;
                firstCaption = "УНП";
            }
            runRNN.Text = firstCaption;
            // Reassigning runs the setter again, so a plain-text caption picks up the new text.
            RnnAsLink = fRnnAsLink;
            eRNN.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, new Binding(first) { Mode = BindingMode.TwoWay });
            tbSecond.Text = secondCaption;
            tbSecond.Visibility = eSecond.Visibility = second == null ? Visibility.Collapsed : Visibility.Visible;
            if (second != null)
            {
                eSecond.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, new Binding(second) { Mode = BindingMode.TwoWay });
            }
            else
            {
                // Cleared so the hidden editor stops writing to the property of the previous
                // country.
                BindingOperations.ClearBinding(eSecond, DevExpress.Xpf.Editors.BaseEdit.EditValueProperty);
            }
        }

        /// <summary>
        /// Opens the participants directory of Russia; the chosen participant fills the owner of
        /// the numbers.
        /// </summary>
        public void OpenRuSpr()
        {
            OpenSpr(CountryProgram.Russian);
        }

        private void linkRNN_Click(object sender, RoutedEventArgs e)
        {
            OpenSpr(AppData.CountryProgram);
        }

        private void OpenSpr(CountryProgram country)
        {
            ITN itn = DataSource as ITN;
            // The directory fills the ITN's ParentObject when there is one, otherwise DataSource
            // itself. Without a DataSource, nothing opens.
            object target = itn?.ParentObject ?? DataSource;
            if (target == null)
            {
                return;
            }
            // Null when there is no directory for the country. Focus still returns to eRNN.
            BaseDictionary dict = AppData.Dictionarys.GetDictionary((int)DictionarysID.sprParticipantsVED, country);
            if (dict != null)
            {
                dict.Exec(target);
            }
            eRNN.Focus();
        }

        private void ClassKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return && Keyboard.FocusedElement != null)
            {
                Utils.RefreshBinding(sender);
                ((UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }
    }
}
