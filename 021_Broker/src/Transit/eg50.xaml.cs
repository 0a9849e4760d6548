/*
 * Edits box 50 of a transit declaration, the principal section, bound to the G50 taken from the TD
 * passed to the constructor. The constructor sets the grid's data context first, and DataSource
 * reads it back, so the declarer and carrier bindings and every handler work on that same G50.
 * Handlers open lookup dictionaries against the current data, filter keystrokes in a number field,
 * move focus on Enter, close the layer, and copy the person who filled in the declaration into the
 * declarant dictionary.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using BrokerDataClasses;
using static BrokerDataClasses.AppData;
using BrokerDataClasses.Service;
using BrokerDataClasses.Spr;

namespace Broker.Transit
{
    /// <summary>
    /// Interaction logic for eg50.xaml
    /// </summary>
    public partial class eG50 : UserControl
    {
        /// <summary>
        /// Characters accepted by eNumTCEdit_PreviewTextInput: digits, plus, space, minus and the
        /// letter p; each input text must match one entry exactly.
        /// </summary>
        readonly string[] _mp = { "1", "2", "3", "4", "5", "6", "7", "8", "9", "0", "+", " ", "-", "p" };
        public eG50()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Casts the grid's data context on every read, so it returns whatever G50 is currently
        /// placed there.
        /// </summary>
        public BrokerDataClasses.Transit.G50 DataSource =>
            (BrokerDataClasses.Transit.G50)conatinerGrid.DataContext;

        public eG50( object dataSource)
        {
            InitializeComponent();
            // Must run before the bindings below, because their Source is read from DataSource at
            // this point.
            conatinerGrid.DataContext = ((BrokerDataClasses.Transit.TD)dataSource).g50;
            Title.Text = "50. Принципал";
            expander3.Header = "Ф.И.О. лица, заполнившего ТД";
            expander4.Header = "Документы о полномочиях";
            expander5.Visibility = Visibility.Collapsed;
            // Two-way, so edits made in the nested declarant editors are written back to the
            // Declarer and Carrier properties of this G50.
            eDeclarer.SetBinding(eDeclarant.DataSourceProperty, new Binding(nameof(BrokerDataClasses.Transit.G50.Declarer))
            {
                Source = DataSource,
                Mode = BindingMode.TwoWay
            });
            eCarrier.SetBinding(eDeclarant.DataSourceProperty, new Binding(nameof(BrokerDataClasses.Transit.G50.Carrier))
            {
                Source = DataSource,
                Mode = BindingMode.TwoWay
            });

            // Treats DateTime.MinValue in the model as the editor's empty value for each date
            // field.
            eExecutionDate.NullValue = DateTime.MinValue;
            eExecutionDate2.NullValue = DateTime.MinValue;
            eCustomsRepresCertificateDate.NullValue = DateTime.MinValue;
            eContractRepresDeclDate.NullValue = DateTime.MinValue;
            eAuthoritesDocumentDate.NullValue = DateTime.MinValue;
            eAuthoritesDocumentComplationAuthorityDate.NullValue = DateTime.MinValue;
        }
        public System.Windows.UIElement DefaultElement
        {
            get { return this.eExecutionPlace; }
        }

        #region KeyBoard

        private void ClassKeyUp(object sender, KeyEventArgs e)
        {
            // Enter acts like Tab, moving focus to the next element; the focused element is cast
            // to UIElement.
            if (e.Key == Key.Return)
                ((UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
        }

        #endregion

        /// <summary>
        /// Passes this control's z-index to the LayerManager stored in Tag to go back from this
        /// layer.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            (Tag as LayerManager).BackLayer(Panel.GetZIndex(this));
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // The declaration date selects which dictionary is used for the lookup; the current
            // country code is passed in, and focus then returns to the code field.
            var date = GTDService.GetDocumentDate(DataSource);
            var spr = Dictionarys.GetDictionary(1, date);
            spr.Exec(DataSource.DriverRegCountryCode);
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), eDriverRegCountryCode);
        }

        private void eNumTCEdit_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Marks any text not in _mp as handled so it never reaches the field; a composition of
            // several characters is rejected because it matches no entry.
            if (!_mp.Contains(e.Text)) e.Handled = true;
        }

        private void Hyperlink_OnClick_SPR_RailwayStantions(object sender, RoutedEventArgs e)
        {
            var date = GTDService.GetDocumentDate(DataSource);
            var spr = Dictionarys.GetDictionary(57, 570, date);
            // Passes the whole G50 to the lookup instead of a single value.
            spr.Exec(DataSource);
        }

        private void DeclarantSprSelect_HLClick(object sender, RoutedEventArgs e)
        {
            Dictionarys.GetDictionary(ESpr.sprDeclarantG54).Exec(DataSource);
        }

        private void bAddDeclarantToSpr_Click(object sender, RoutedEventArgs e)
        {
            // Surname and first name are both required; middle name and post may be empty.
            if(!string.IsNullOrEmpty(DataSource.FillerName)&&!string.IsNullOrEmpty(DataSource.FillerSurname))
            {
                var s = (sprDeclarantG54)Dictionarys.GetDictionary(ESpr.sprDeclarantG54);
                var d = new sprDeclarantG54Rec();
                d.Name = DataSource.FillerName;
                d.SecondName = DataSource.FillerMiddleName;
                d.SurName = DataSource.FillerSurname;
                d.Post = DataSource.FillerPost;
                // A matching record stops the add with a message, so no duplicate is added.
                if (s.Find(d))
                {
                    MessageBox.Show("В справонике уже есть такой декларант");
                    return;
                }

                // Creates the nested objects only when the new record lacks them, then Assign
                // copies the values from the G50 into them.
                if (d.Contacts == null) d.Contacts = new ContactsClass();
                d.Contacts.Assign(DataSource.Contacts);

                if (d.FillerIdentityCard == null) d.FillerIdentityCard = new IdentityCard();
                d.FillerIdentityCard.Assign(DataSource.FillerIdentityCard);

                // Added to both lists held by the dictionary, then persisted with Save.
                s.OriginalList.Add(d);
                s.List.Add(d);
                d.Save();

            }
            else MessageBox.Show("Не заполнены Фамилия и Имя декларанта", "Внимание", MessageBoxButton.OK, MessageBoxImage.Hand);
        }
    }
}
