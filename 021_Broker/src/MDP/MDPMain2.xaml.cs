/*
 * Presents one MDP record in a WPF form. Assigning DataSource rebuilds every editor binding
 * against that record and its sub-objects, and points three DevExpress grids at its transport,
 * preceding-document and presented-document lists. Buttons add, delete or clear rows in those
 * lists, and focus handlers add a starting row when an empty list panel is entered and call
 * RemoveBlankRows when focus leaves it. Link clicks, and F2 pressed in a matching editor, open a
 * Dictionarys lookup on the relevant sub-object, usually passing the record's document date from
 * GTDService. Flags in AppData.Properties.TransitionPeriodProperty decide the short-name length
 * limit, which optional group boxes show, and whether the expected-arrival expander is shown and
 * opened, which also resizes the control.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using static BrokerDataClasses.AppData;
using AppData = BrokerDataClasses.AppData;
using PresentedDocumentsItem = BrokerDataClasses.ExpresDT.PresentedDocumentsItem;
using BrokerDataClasses.MDP;
using Sector.Core;
using Broker.CommonControls;
using BrokerDataClasses.Service;
using System.Linq;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using System.Windows.Media;
using CommonControl;

namespace Broker.MDP
{
    /// <summary>
    /// Interaction logic for MDPMain2.xaml
    /// </summary>
    public partial class MDPMain2 : UserControl
    {
        protected LayerManager fLayerManager;
        /// <summary>
        /// Plain pass-through to fLayerManager. Setting it triggers no refresh or rebinding in this
        /// control.
        /// </summary>
        public LayerManager LayerManager
        {
            get { return fLayerManager; }
            set { fLayerManager = value; }
        }

        /// <summary>
        /// Maximum length for the declarant and carrier short names: 120 while the MDP507
        /// transition flag is set, otherwise 50. It is read only inside DataSourceChanged, so a
        /// change of the flag takes effect on the next DataSource assignment.
        /// </summary>
        public int MaxCapacity
        {
            get
            {
                if (AppData.Properties.TransitionPeriodProperty.IsTransitionPeriodDateMDP507) return 120;

                return 50;
            }
        }

        public MDPMain2()
        {
            InitializeComponent();

            // Both country combo boxes share one list from dictionary 1, cast to country records
            // and sorted by name. This list is loaded without a date, and DataSourceChanged
            // replaces it with the list for the record's document date.
            var сountreis = Dictionarys.GetDictionary(1).List
             .Cast<BrokerDataClasses.Spr.sprCountryRec>().OrderBy(s => s.Name).ToList();

            // Both combo boxes receive the same list instance, so they always offer identical
            // entries.
            eDestitionalCountryName.ItemsSource = сountreis;
            eDispatchCountryName.ItemsSource = сountreis;

            // With NullValue set to DateTime.MinValue, these editors treat a MinValue date as no
            // date. DataSourceChanged uses the same marker when it checks the expected-arrival
            // date.
            eDeclarantDocDate.NullValue = DateTime.MinValue;
            eCarrierDocDate.NullValue = DateTime.MinValue;
            eDriverDocDate.NullValue = DateTime.MinValue;
            ePrecedingDocumentDate.NullValue = DateTime.MinValue;
            ePrDocumentDate.NullValue = DateTime.MinValue;
            eDocumentBeginActionsDocument.NullValue = DateTime.MinValue;
            eDocumentEndActionsDate.NullValue = DateTime.MinValue;
            // One DateEditSettings instance serves all four grid date columns, so any later change
            // to it affects each of them at once.
            var hlpEdit = new DevExpress.Xpf.Editors.Settings.DateEditSettings { NullValue = DateTime.MinValue };
            clmPrecedingDocumentDate.EditSettings = hlpEdit;
            clmPrDocumentDate.EditSettings = hlpEdit;
            clmDocumentBeginActionsDocument.EditSettings = hlpEdit;
            clmDocumentEndActionsDate.EditSettings = hlpEdit;

            //1.5.0 Переходный период с 01.07.2024 по 01.09.2024
            expander1.Visibility = AppData.Properties.TransitionPeriodProperty.IsTransitionPeriodDateMDP507 ? Visibility.Visible : Visibility.Hidden;

            // 01.01.2025 Изменения в МЗС
            if (AppData.Properties.TransitionPeriodProperty.IsTransitionPeriodDateMDP_5_8_0)
            {
                // These group boxes are only ever made visible here. When the flag is off, they
                // keep whatever visibility the XAML gives them.
                groupBox16.Visibility = Visibility.Visible;
                groupBox14.Visibility = Visibility.Visible;
            }

        }

        /// <summary>
        /// DataSourceChanged is registered as the change callback, so assigning a different record
        /// rebinds the whole form. Assigning the same instance again does not run it, because a
        /// dependency property reports only real value changes.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty = DependencyProperty.Register("DataSource",
            typeof(BrokerDataClasses.MDP.MDP), typeof(MDPMain2), new PropertyMetadata(new PropertyChangedCallback(DataSourceChanged)));
        public BrokerDataClasses.MDP.MDP DataSource
        {
            // The as-cast yields null while nothing is assigned. Every handler that dereferences
            // DataSource therefore needs a record to be set first.
            get { return GetValue(DataSourceProperty) as BrokerDataClasses.MDP.MDP; }
            set { SetValue(DataSourceProperty, value); }
        }
        /// <summary>
        /// Rebinds every editor to the new record. Each Binding gets an explicit Source captured at
        /// this moment, so if the record later replaces a sub-object such as Declarant or
        /// Declarant.Address, the editor stays on the old instance until DataSource is set again.
        /// The record and every sub-object named below are dereferenced to build a Source, so none
        /// of them may be null.
        /// </summary>
        private static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            MDPMain2 control = sender as MDPMain2;
            BrokerDataClasses.MDP.MDP val = e.NewValue as BrokerDataClasses.MDP.MDP;

            // Reloads the country list using the record's document date, replacing the undated
            // list from the constructor. The two combo boxes again share one instance.
            DateTime dt = GTDService.GetDocumentDate(val);
            var сountreis = Dictionarys.GetDictionary(1, dt).List.Cast<BrokerDataClasses.Spr.sprCountryRec>().OrderBy(s => s.Name).ToList();
            control.eDestitionalCountryName.ItemsSource = сountreis;
            control.eDispatchCountryName.ItemsSource = сountreis;

            // The binding is OneWay because the number is only displayed, never edited here.
            control.txtNumID.SetBinding(TextBlock.TextProperty, new Binding("NumID") { Source = val, Mode = BindingMode.OneWay });

            // Binding paths are plain strings, so renaming a model property breaks the matching
            // editor silently at run time rather than at compile time.
            control.eCustomsProcedure.SetBinding(TextEdit.EditValueProperty, new Binding("CustomsProcedure") { Source = val });
            control.eTransitDirectionCode.SetBinding(TextEdit.EditValueProperty, new Binding("TransitDirectionCode") { Source = val });
            control.eGoodsQuantity.SetBinding(NumericEdit.EditValueProperty, new Binding("GoodsQuantity") { Source = val });
            control.eSpecificationListNumber.SetBinding(NumericEdit.EditValueProperty, new Binding("SpecificationListNumber") { Source = val });
            control.eSpecifGoodsQuantity.SetBinding(NumericEdit.EditValueProperty, new Binding("ShipSpecifGoodsQuantity") { Source = val });
            control.eLang.SetBinding(TextEdit.EditValueProperty, new Binding("Language") { Source = val });

            // Each country combo box binds its Text to the country Name and writes back only when
            // it loses focus, so a half-typed name is not pushed on every keystroke. The code
            // editor beside it stays bound to the same country object.
            control.eDispatchCountryName.SetBinding(ComboBox.TextProperty, new Binding("Name") { Source = val.DispatchCountry, Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.LostFocus });
            control.eDispatchCountryCode.SetBinding(TextEdit.EditValueProperty, new Binding("Code") { Source = val.DispatchCountry });
            control.eDestitionalCountryName.SetBinding(ComboBox.TextProperty, new Binding("Name") { Source = val.DestinationCountry, Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.LostFocus });
            control.eDestitionalCountryCode.SetBinding(TextEdit.EditValueProperty, new Binding("Code") { Source = val.DestinationCountry });
            // The cost and its currency code come from different objects: the total from the
            // record, the code from InvocesCostCurrency.
            control.eTotalInvoiceCost.SetBinding(NumericEdit.EditValueProperty, new Binding("TotalInvocesCost") { Source = val });
            control.eInvoicedCostCurrencyCode.SetBinding(TextEdit.EditValueProperty, new Binding("Code") { Source = val.InvocesCostCurrency });
            control.eTotalPageQuantity.SetBinding(NumericEdit.EditValueProperty, new Binding("TotalPageNumber") { Source = val });
            control.eTotalPackageNumber.SetBinding(NumericEdit.EditValueProperty, new Binding("TotalPackageNumber") { Source = val });

            // The three TIR fields bind straight to the record itself.
            control.eTIRID.SetBinding(TextEdit.EditValueProperty, new Binding("TIRID") { Source = val });
            control.eTIRSeries.SetBinding(TextEdit.EditValueProperty, new Binding("TIRSeries") { Source = val });
            control.eTIRWhitePageNumber.SetBinding(NumericEdit.EditValueProperty, new Binding("TIRWhitePageNumber") { Source = val });

            // Declarant
            if (val.Declarant.IsOrganization)
            {
                // If this changes IsChecked, the Checked handlers run and write IsOrganization
                // back from rbDeclarantOrganization. That leaves the stored value equal to what
                // was read here.
                control.rbDeclarantOrganization.IsChecked = true;
                control.rbDeclarantFiz.IsChecked = false;
            }
            else
            {
                control.rbDeclarantOrganization.IsChecked = false;
                control.rbDeclarantFiz.IsChecked = true;
            }
            control.eDeclarantOrganizationName.SetBinding(TextEdit.EditValueProperty, new Binding("OrganizationName") { Source = val.Declarant });
            control.eDeclarantShortName.SetBinding(TextEdit.EditValueProperty, new Binding("ShortName") { Source = val.Declarant });
            // The length limit is taken from MaxCapacity at bind time: 120 or 50, depending on the
            // MDP507 flag.
            control.eDeclarantShortName.MaxLength = control.MaxCapacity;

            control.eDeclarantBIN.SetBinding(TextEdit.EditValueProperty, new Binding("BIN") { Source = val.Declarant });
            control.eDeclarantLang.SetBinding(TextEdit.EditValueProperty, new Binding("NameLang") { Source = val.Declarant });
            // Category, KATO, RNN and reserve bind to the ITN object itself. The INN, KPP and YNP
            // editors below use an ITN-prefixed path from Declarant instead, which resolves
            // through whatever ITN Declarant holds when the binding evaluates.
            control.eDeclarantCategory.SetBinding(TextEdit.EditValueProperty, new Binding("Kat") { Source = val.Declarant.ITN });
            control.eDeclarantKato.SetBinding(TextEdit.EditValueProperty, new Binding("Kato") { Source = val.Declarant.ITN });
            control.eDeclarantRNN.SetBinding(TextEdit.EditValueProperty, new Binding("RNN") { Source = val.Declarant.ITN });
            control.eDeclarantReserve.SetBinding(TextEdit.EditValueProperty, new Binding("Reserv") { Source = val.Declarant.ITN });
            // The stored IndexCountry drives country_declarant_SelectionChanged through the
            // combo's selection. That handler shows the identifier group box matching the index.
            control.country_declarant.SetBinding(ComboBox.SelectedIndexProperty, new Binding("IndexCountry") { Source = val.Declarant });

            control.eDeclarantOGRN.SetBinding(TextEdit.EditValueProperty, new Binding("OGRN") { Source = val.Declarant });
            control.eDeclarantINN.SetBinding(TextEdit.EditValueProperty, new Binding("ITN.RuIIN") { Source = val.Declarant });
            control.eDeclarantKPP.SetBinding(TextEdit.EditValueProperty, new Binding("ITN.KPP") { Source = val.Declarant });

            // eDeclarantYNP shows ITN.BIN, which is a separate property from the BIN on Declarant
            // bound to eDeclarantBIN above.
            control.eDeclarantYNP.SetBinding(TextEdit.EditValueProperty, new Binding("ITN.BIN") { Source = val.Declarant });
            control.eDeclarantINN_bl.SetBinding(TextEdit.EditValueProperty, new Binding("RBIdentificationNumber") { Source = val.Declarant });

            // The address fields bind to Declarant.Address, and the country code and name bind to
            // that address's Country object.
            control.eDeclarantPostalCode.SetBinding(TextEdit.EditValueProperty, new Binding("PostalCode") { Source = val.Declarant.Address });
            control.eDeclarantCountryCode.SetBinding(TextEdit.EditValueProperty, new Binding("Code") { Source = val.Declarant.Address.Country });
            control.eDeclarantCountryName.SetBinding(TextEdit.EditValueProperty, new Binding("Name") { Source = val.Declarant.Address.Country });
            control.eDeclarantObl.SetBinding(TextEdit.EditValueProperty, new Binding("Region") { Source = val.Declarant.Address });
            control.eDeclarantNPunkt.SetBinding(TextEdit.EditValueProperty, new Binding("City") { Source = val.Declarant.Address });
            control.eDeclarantStreetHouse.SetBinding(TextEdit.EditValueProperty, new Binding("StreetHouse") { Source = val.Declarant.Address });
            // The Contacts control gets the address's Contacts object as its DataContext through a
            // TwoWay binding.
            control.EContactsDeclarant.SetBinding(Contacts.DataContextProperty, new Binding("Contacts") { Source = val.Declarant.Address, Mode = BindingMode.TwoWay });

            // Identity-card fields bind to Declarant.IdentityCard. bClearCodeDocDeclarant_Click
            // resets the card's code and name on that same object.
            control.eDeclarantDocCode.SetBinding(TextEdit.EditValueProperty, new Binding("IdentityCardType") { Source = val.Declarant.IdentityCard });
            control.eDeclarantDocName.SetBinding(TextEdit.EditValueProperty, new Binding("IdentityCardName") { Source = val.Declarant.IdentityCard });
            control.eDeclarantDocNumber.SetBinding(TextEdit.EditValueProperty, new Binding("IdentityCardNumber") { Source = val.Declarant.IdentityCard });
            control.eDeclarantDocSeries.SetBinding(TextEdit.EditValueProperty, new Binding("IdentityCardSeries") { Source = val.Declarant.IdentityCard });
            control.eDeclarantDocOrg.SetBinding(TextEdit.EditValueProperty, new Binding("OrganizationName") { Source = val.Declarant.IdentityCard });
            control.eDeclarantDocDate.SetBinding(TextEdit.EditValueProperty, new Binding("IdentityCardDate") { Source = val.Declarant.IdentityCard });
            control.eDeclarantDocIdFiz.SetBinding(TextEdit.EditValueProperty, new Binding("IDNumberFizL") { Source = val.Declarant.IdentityCard });

            // Carrier
            if (val.Carrier.IsOrganization)
            {
                // The carrier block mirrors the declarant block: the same radio rule, ITN split,
                // country index and address, plus TIRHolderID.
                control.rbCarrierOrganization.IsChecked = true;
                control.rbCarrierFiz.IsChecked = false;
            }
            else
            {
                control.rbCarrierOrganization.IsChecked = false;
                control.rbCarrierFiz.IsChecked = true;
            }
            control.eCarrierOrganizationName.SetBinding(TextEdit.EditValueProperty, new Binding("OrganizationName") { Source = val.Carrier });
            control.eCarrierShortName.SetBinding(TextEdit.EditValueProperty, new Binding("ShortName") { Source = val.Carrier });
            // The same MaxCapacity limit as the declarant short name, fixed at bind time.
            control.eCarrierShortName.MaxLength = control.MaxCapacity;

            control.eCarrierBIN.SetBinding(TextEdit.EditValueProperty, new Binding("BIN") { Source = val.Carrier });
            control.eCarrierLang.SetBinding(TextEdit.EditValueProperty, new Binding("NameLang") { Source = val.Carrier });
            control.eCarrierCategory.SetBinding(TextEdit.EditValueProperty, new Binding("Kat") { Source = val.Carrier.ITN });
            control.eCarrierKato.SetBinding(TextEdit.EditValueProperty, new Binding("Kato") { Source = val.Carrier.ITN });
            control.eCarrierRNN.SetBinding(TextEdit.EditValueProperty, new Binding("RNN") { Source = val.Carrier.ITN });
            control.eCarrierReserve.SetBinding(TextEdit.EditValueProperty, new Binding("Reserv") { Source = val.Carrier.ITN });
            // IndexCountry here drives country_Carrier_SelectionChanged, which shows the carrier's
            // matching identifier panel.
            control.country_Carrier.SetBinding(ComboBox.SelectedIndexProperty, new Binding("IndexCountry") { Source = val.Carrier });

            control.eCarrierOGRN.SetBinding(TextEdit.EditValueProperty, new Binding("OGRN") { Source = val.Carrier });
            control.eCarrierINN.SetBinding(TextEdit.EditValueProperty, new Binding("ITN.RuIIN") { Source = val.Carrier });
            control.eCarrierKPP.SetBinding(TextEdit.EditValueProperty, new Binding("ITN.KPP") { Source = val.Carrier });

            control.eCarrierYNP.SetBinding(TextEdit.EditValueProperty, new Binding("ITN.BIN") { Source = val.Carrier });
            control.eCarrierINN_bl.SetBinding(TextEdit.EditValueProperty, new Binding("RBIdentificationNumber") { Source = val.Carrier });
            // TIRHolderID is bound for the carrier only; the declarant has no such field.
            control.eCarrierIdMDP.SetBinding(TextEdit.EditValueProperty, new Binding("TIRHolderID") { Source = val.Carrier });


            // The carrier address and its country are bound the same way as the declarant's, so
            // the carrier country lookups fill Carrier.Address.Country.
            control.eCarrierPostalCode.SetBinding(TextEdit.EditValueProperty, new Binding("PostalCode") { Source = val.Carrier.Address });
            control.eCarrierCountryCode.SetBinding(TextEdit.EditValueProperty, new Binding("Code") { Source = val.Carrier.Address.Country });
            control.eCarrierCountryName.SetBinding(TextEdit.EditValueProperty, new Binding("Name") { Source = val.Carrier.Address.Country });
            control.eCarrierObl.SetBinding(TextEdit.EditValueProperty, new Binding("Region") { Source = val.Carrier.Address });
            control.eCarrierNPunkt.SetBinding(TextEdit.EditValueProperty, new Binding("City") { Source = val.Carrier.Address });
            control.eCarrierStreetHouse.SetBinding(TextEdit.EditValueProperty, new Binding("StreetHouse") { Source = val.Carrier.Address });
            control.EContactsCarier.SetBinding(Contacts.DataContextProperty, new Binding("Contacts") { Source = val.Carrier.Address, Mode = BindingMode.TwoWay });

            // The carrier identity card supports the same code lookup, organisation lookup and
            // clear button as the declarant's.
            control.eCarrierDocCode.SetBinding(TextEdit.EditValueProperty, new Binding("IdentityCardType") { Source = val.Carrier.IdentityCard });
            control.eCarrierDocName.SetBinding(TextEdit.EditValueProperty, new Binding("IdentityCardName") { Source = val.Carrier.IdentityCard });
            control.eCarrierDocNumber.SetBinding(TextEdit.EditValueProperty, new Binding("IdentityCardNumber") { Source = val.Carrier.IdentityCard });
            control.eCarrierDocSeries.SetBinding(TextEdit.EditValueProperty, new Binding("IdentityCardSeries") { Source = val.Carrier.IdentityCard });
            control.eCarrierDocOrg.SetBinding(TextEdit.EditValueProperty, new Binding("OrganizationName") { Source = val.Carrier.IdentityCard });
            control.eCarrierDocDate.SetBinding(TextEdit.EditValueProperty, new Binding("IdentityCardDate") { Source = val.Carrier.IdentityCard });
            control.eCarrierDocIdFiz.SetBinding(TextEdit.EditValueProperty, new Binding("IDNumberFizL") { Source = val.Carrier.IdentityCard });

            // Driver
            control.eDriverSurname.SetBinding(TextEdit.EditValueProperty, new Binding("SurName") { Source = val.Driver });
            // The driver has a name block, a post, a registration country and an identity card,
            // but no address.
            control.eDriverName.SetBinding(TextEdit.EditValueProperty, new Binding("Name") { Source = val.Driver });
            control.eDriverMiddleName.SetBinding(TextEdit.EditValueProperty, new Binding("MiddleName") { Source = val.Driver });
            control.eDriverPost.SetBinding(TextEdit.EditValueProperty, new Binding("Post") { Source = val.Driver });
            // The driver's country code binds to RegCountry, which is the object
            // linkDriverCountryCode_Click fills.
            control.eDriverCountryCode.SetBinding(TextEdit.EditValueProperty, new Binding("Code") { Source = val.Driver.RegCountry });
            control.eDriverDocCode.SetBinding(TextEdit.EditValueProperty, new Binding("IdentityCardType") { Source = val.Driver.IdentityCard });
            control.eDriverDocName.SetBinding(TextEdit.EditValueProperty, new Binding("IdentityCardName") { Source = val.Driver.IdentityCard });
            control.eDriverDocNumber.SetBinding(TextEdit.EditValueProperty, new Binding("IdentityCardNumber") { Source = val.Driver.IdentityCard });
            control.eDriverDocSeries.SetBinding(TextEdit.EditValueProperty, new Binding("IdentityCardSeries") { Source = val.Driver.IdentityCard });
            control.eDriverDocOrg.SetBinding(TextEdit.EditValueProperty, new Binding("OrganizationName") { Source = val.Driver.IdentityCard });
            control.eDriverDocDate.SetBinding(TextEdit.EditValueProperty, new Binding("IdentityCardDate") { Source = val.Driver.IdentityCard });
            control.eDriverDocIdFiz.SetBinding(TextEdit.EditValueProperty, new Binding("IDNumberFizL") { Source = val.Driver.IdentityCard });

            // Forwarder
            control.eForwarderName.SetBinding(TextEdit.EditValueProperty, new Binding("Name") { Source = val.Forwarder });
            // The forwarder carries only a name and an address, whose country both forwarder
            // country editors share.
            control.eForwarderPostalCode.SetBinding(TextEdit.EditValueProperty, new Binding("PostalCode") { Source = val.Forwarder.Address });
            control.eForwarderCountryCode.SetBinding(TextEdit.EditValueProperty, new Binding("Code") { Source = val.Forwarder.Address.Country });
            control.eForwarderCountryName.SetBinding(TextEdit.EditValueProperty, new Binding("Name") { Source = val.Forwarder.Address.Country });
            control.eForwarderObl.SetBinding(TextEdit.EditValueProperty, new Binding("Region") { Source = val.Forwarder.Address });
            control.eForwarderNPunkt.SetBinding(TextEdit.EditValueProperty, new Binding("City") { Source = val.Forwarder.Address });
            control.eForwarderStreetHouse.SetBinding(TextEdit.EditValueProperty, new Binding("StreetHouse") { Source = val.Forwarder.Address });


            // Mode and national country code bind to the Transport object. Their lookups also
            // target that object, not a grid row.
            control.eTransportModeCode.SetBinding(TextEdit.EditValueProperty, new Binding("TransportModeCode") { Source = val.Transport });
            control.eTransportNationalCountryCode.SetBinding(TextEdit.EditValueProperty, new Binding("TransportNationalCode") { Source = val.Transport });
            // Only the means quantity is explicitly TwoWay among the transport header fields.
            control.eTransportMeansQuantity.SetBinding(NumericEdit.EditValueProperty, new Binding("TransportMeansQuantiry") { Source = val.Transport, Mode = BindingMode.TwoWay });

            // The grid uses the list instance itself. The add, delete and clear handlers edit that
            // same instance rather than reassigning ItemsSource.
            control.gridTransport.ItemsSource = val.Transport.List;
            // This form always shows the active-transport identifier editor and column and hides
            // the transport sign check box and column, whatever the record holds.
            control.chkTransportSign.Visibility = System.Windows.Visibility.Collapsed;
            control.tbActiveTransportIdentifier.Visibility = System.Windows.Visibility.Visible;
            control.eActiveTransportIdentifier.Visibility = System.Windows.Visibility.Visible;
            control.clmActiveTransportIdentifier.Visible = true;
            control.clmTransportSign.Visible = false;

            // Both document grids also show the record's list instances directly, so the button
            // and focus handlers below work on exactly what is displayed.
            control.gridPrecedingDocument.ItemsSource = val.PrecedingDocuments.List;

            control.gridPresentedDocument.ItemsSource = val.PresenredDocuments.List;

            //1.5.0 Переходный период с 01.07.2024 по 01.09.2024
            control.eDateExpectedArrival.NullValue = DateTime.MinValue;
            // TwoWay, so picking or clearing a date writes back. The MinValue null value set just
            // above makes an unset arrival date show as empty.
            control.eDateExpectedArrival.SetBinding(TextEdit.EditValueProperty, new Binding("DateExpectedArrival") { Source = val, Mode = BindingMode.TwoWay } );

            // The time is tested against null, not MinValue, in the expander check below.
            control.eTimeExpectedArrival.SetBinding(TextEdit.EditValueProperty, new Binding("TimeExpectedArrival") { Source = val, Mode = BindingMode.TwoWay });


            // Border customs code, name and country code bind TwoWay to PBBorderCustoms, the
            // object that OpenSpr fills from the lookup.
            control.eBorderCustomsCode.SetBinding(TextEdit.EditValueProperty, new Binding("Code") { Source = val.PBBorderCustoms, Mode = BindingMode.TwoWay });
            control.eBorderCustomsName.SetBinding(TextEdit.EditValueProperty, new Binding("Name") { Source = val.PBBorderCustoms, Mode = BindingMode.TwoWay });
            control.eBorderCustomsCountryCode.SetBinding(TextEdit.EditValueProperty, new Binding("CountryCode") { Source = val.PBBorderCustoms, Mode = BindingMode.TwoWay });

            // The expander opens only when the MDP507 flag is set and at least one arrival field
            // holds data: a date other than MinValue, any non-null time, or a non-empty border
            // customs office. Example: flag on, date MinValue, time null and customs empty gives
            // false.
            control.expander1.IsExpanded =  AppData.Properties.TransitionPeriodProperty.IsTransitionPeriodDateMDP507 && (val.DateExpectedArrival != DateTime.MinValue || val.TimeExpectedArrival != null || !val.PBBorderCustoms.IsEmpty);
            // Setting IsExpanded to a value it already has raises no Collapsed event. The handler
            // is therefore called directly, so the collapsed heights are applied on every rebind
            // that ends closed.
            if(control.expander1.IsExpanded == false)
                control.expander1_Collapsed(null, null);
        }


        /// <summary>
        /// Both declarant radio handlers read rbDeclarantOrganization rather than their own sender.
        /// They store the same value: true only when the organization button is checked at that
        /// moment.
        /// </summary>
        private void rbDeclarantOrganization_Checked(object sender, RoutedEventArgs e)
        {
            DataSource.Declarant.IsOrganization = rbDeclarantOrganization.IsChecked == true;
        }
        private void rbDeclarantFiz_Checked(object sender, RoutedEventArgs e)
        {
            DataSource.Declarant.IsOrganization = rbDeclarantOrganization.IsChecked == true;
        }
        /// <summary>
        /// The carrier pair follows the same rule, reading rbCarrierOrganization in both handlers.
        /// </summary>
        private void rbCarrierOrganization_Checked(object sender, RoutedEventArgs e)
        {
            DataSource.Carrier.IsOrganization = rbCarrierOrganization.IsChecked == true;
        }
        private void rbCarrierFiz_Checked(object sender, RoutedEventArgs e)
        {
            DataSource.Carrier.IsOrganization = rbCarrierOrganization.IsChecked == true;
        }

        /// <summary>
        /// Blank rows are removed before the new item is added, so the fresh empty row survives
        /// that cleanup and ends up last. The grid then focuses it and keyboard focus moves to the
        /// identifier editor.
        /// </summary>
        private void bAddTransport_Click(object sender, RoutedEventArgs e)
        {
            // New rows are built from DataSource.MainObject, as in the other add and clear-all
            // handlers.
            TransportItem newItem = new TransportItem(DataSource.MainObject);
            DataSource.Transport.RemoveBlankRows();
            DataSource.Transport.List.Add(newItem);

            viewTransport.FocusedRow = newItem;
            eTransportIdentifier.Focus();
        }

        private void bDeleteTransport_Click(object sender, RoutedEventArgs e)
        {
            // Only the grid's focused row is removed. If no TransportItem is focused, nothing
            // happens and no prompt is shown.
            TransportItem selectedItem = gridTransport.GetFocusedRow() as TransportItem;

            if (selectedItem != null)
            {
                DataSource.Transport.List.Remove(selectedItem);
            }
        }
        /// <summary>
        /// Asks before clearing. On Yes the list is emptied, and one new blank item is added and
        /// focused, so this action never leaves the grid with zero rows. An already empty list gets
        /// no prompt and stays empty.
        /// </summary>
        private void bDeleteAllTransport_Click(object sender, RoutedEventArgs e)
        {
            if (DataSource.Transport.List.Count > 0)
            {
                MessageBoxResult Result = MessageBox.Show("Вы действительно хотите удалить все записи?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);

                if (Result == MessageBoxResult.Yes)
                {
                    DataSource.Transport.List.Clear();
                    TransportItem a = new TransportItem(DataSource.MainObject);
                    DataSource.Transport.List.Add(a);
                    // After the clear, index 0 is the single item just added.
                    viewTransport.FocusedRow = DataSource.Transport.List[0];
                }
            }
        }

        /// <summary>
        /// Same add pattern as transport, except that focus goes to the mode code editor of the new
        /// preceding document.
        /// </summary>
        private void bAddPrecedingDocument_Click(object sender, RoutedEventArgs e)
        {
            PrecedingDocumentItem newItem = new PrecedingDocumentItem(DataSource.MainObject);
            DataSource.PrecedingDocuments.RemoveBlankRows();
            DataSource.PrecedingDocuments.List.Add(newItem);

            viewPrecedingDocument.FocusedRow = newItem;
            ePrecedingDocumentModeCode.Focus();
        }

        /// <summary>
        /// Removes the focused preceding document only. With no focused row of that type, nothing
        /// changes.
        /// </summary>
        private void bDeletePrecedingDocument_Click(object sender, RoutedEventArgs e)
        {
            PrecedingDocumentItem selectedItem = gridPrecedingDocument.GetFocusedRow() as PrecedingDocumentItem;

            if( selectedItem != null )
            {
                DataSource.PrecedingDocuments.List.Remove(selectedItem);
            }
        }

        /// <summary>
        /// Same confirm, clear and re-seed sequence as for transport, applied to the preceding
        /// documents.
        /// </summary>
        private void bDeleteAllPrecedingDocument_Click(object sender, RoutedEventArgs e)
        {
            if (DataSource.PrecedingDocuments.List.Count > 0)
            {
                MessageBoxResult Result = MessageBox.Show("Вы действительно хотите удалить все записи?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);

                if (Result == MessageBoxResult.Yes)
                {
                    DataSource.PrecedingDocuments.List.Clear();
                    PrecedingDocumentItem a = new PrecedingDocumentItem(DataSource.MainObject);
                    DataSource.PrecedingDocuments.List.Add(a);
                    viewPrecedingDocument.FocusedRow = DataSource.PrecedingDocuments.List[0];
                }
            }
        }

        /// <summary>
        /// Same add pattern, focusing the mode code editor of the new presented document.
        /// </summary>
        private void bAddPresentedDocument_Click(object sender, RoutedEventArgs e)
        {
            PresentedDocumentsItem newItem = new PresentedDocumentsItem(DataSource.MainObject);
            DataSource.PresenredDocuments.RemoveBlankRows();
            DataSource.PresenredDocuments.List.Add(newItem);

            viewPresentedDocument.FocusedRow = newItem;
            ePrPresentedDocumentModeCode.Focus();
        }

        /// <summary>
        /// Removes the focused presented document only.
        /// </summary>
        private void bDeletePresentedDocument_Click(object sender, RoutedEventArgs e)
        {
            PresentedDocumentsItem selectedItem = gridPresentedDocument.GetFocusedRow() as PresentedDocumentsItem;

            if (selectedItem != null)
            {
                DataSource.PresenredDocuments.List.Remove(selectedItem);
            }
        }

        /// <summary>
        /// Same confirm, clear and re-seed sequence, applied to the presented documents.
        /// </summary>
        private void bDeleteAllPresentedDocument_Click(object sender, RoutedEventArgs e)
        {
            if (DataSource.PresenredDocuments.List.Count > 0)
            {
                MessageBoxResult Result = MessageBox.Show("Вы действительно хотите удалить все записи?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);

                if (Result == MessageBoxResult.Yes)
                {
                    DataSource.PresenredDocuments.List.Clear();
                    PresentedDocumentsItem a = new PresentedDocumentsItem(DataSource.MainObject);
                    DataSource.PresenredDocuments.List.Add(a);
                    viewPresentedDocument.FocusedRow = DataSource.PresenredDocuments.List[0];
                }
            }
        }

        /// <summary>
        /// Key-up handler for editors. Return moves focus to the next element in tab order and is
        /// marked handled. F2 opens the lookup tied to the editor that raised the event, and other
        /// keys pass through.
        /// </summary>
        private void ClassKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                ((UIElement)e.OriginalSource).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                e.Handled = true;
            }
            else if (e.Key == Key.F2)
            {
                OpenGraf(sender);
            }
        }

        /// <summary>
        /// Maps the sending editor, by reference, to its link handler. Code and name editors of one
        /// country share a handler, as do the measure-unit code and name editors. A sender that is
        /// not listed does nothing, and the handlers ignore the null sender and arguments passed
        /// here.
        /// </summary>
        private void OpenGraf(object sender)
        {
            if (sender == eLang)
                linkLang_Click(null, null);
            else if (sender == eDispatchCountryName)
                linkDispatchCountryCode_Click(null, null);
            else if (sender == eDispatchCountryCode)
                linkDispatchCountryCode_Click(null, null);
            else if (sender == eDestitionalCountryName)
                linkDestinationCountryCode_Click(null, null);
            else if (sender == eDestitionalCountryCode)
                linkDestinationCountryCode_Click(null, null);
            else if (sender == eInvoicedCostCurrencyCode)
                linkInvoicedCostCurrencyCode_Click(null, null);
            else if (sender == eDeclarantBIN)
                linkDeclarantBIN_Click(null, null);
            else if (sender == eDeclarantCategory)
                linkDeclarantCategory_Click(null, null);
            else if (sender == eDeclarantKato)
                linkDeclarantKATO_Click(null, null);
            else if (sender == eDeclarantRNN)
                linkDeclarantRNN_Click(null, null);
            else if (sender == eDeclarantCountryCode)
                linkDeclarantCountryCode_Click(null, null);
            else if (sender == eDeclarantCountryName)
                linkDeclarantCountryCode_Click(null, null);
            else if (sender == eDeclarantDocCode)
                linkDeclarantDocumentCode_Click(null, null);
            else if (sender == eDeclarantDocOrg)
                linkDeclarantOrgName_Click(null, null);
            else if (sender == eCarrierBIN)
                linkCarrierBIN_Click(null, null);
            else if (sender == eCarrierCategory)
                linkCarrierCategory_Click(null, null);
            else if (sender == eCarrierKato)
                linkCarrierKato_Click(null, null);
            else if (sender == eCarrierRNN)
                linkCarrierRNN_Click(null, null);
            else if (sender == eCarrierCountryCode)
                linkCarrierCountryCode_Click(null, null);
            else if (sender == eCarrierCountryName)
                linkCarrierCountryCode_Click(null, null);
            else if (sender == eCarrierDocCode)
                linkCarrierDocCode_Click(null, null);
            else if (sender == eCarrierDocOrg)
                linkCarrierDocOrg_Click(null, null);
            else if (sender == eDriverCountryCode)
                linkDriverCountryCode_Click(null, null);
            else if (sender == eDriverDocCode)
                linkDriverDocCode_Click(null, null);
            else if (sender == eDriverDocOrg)
                linkDriverDocOrg_Click(null, null);
            else if (sender == eForwarderCountryCode)
                linkForwarderCountryCode_Click(null, null);
            else if (sender == eForwarderCountryName)
                linkForwarderCountryCode_Click(null, null);
            else if (sender == eTransportModeCode)
                linkTransportModeCode_Click(null, null);
            else if (sender == eTransportNationalCountryCode)
                linkTransportNationalCountryCode_Click(null, null);
            else if (sender == eTransportMeansNationalCode)
                linkTransportMeansNationalCode_Click(null, null);
            else if (sender == ePrecedingDocumentModeCode)
                PrecedingDocumentModeCode_Click(null, null);
            else if (sender == ePrecedingDocumentCustomsCode)
                linkPrecedingDocumentCustomsCode_Click(null, null);
            else if (sender == eCustomsContryCode)
                linkCustomsContryCode_Click(null, null);
            else if (sender == eMeasureUnitQualifierCode)
                linkMeasureUnitQualifierCode_Click(null, null);
            else if (sender == eMeasureUnitQualifierName)
                linkMeasureUnitQualifierCode_Click(null, null);
            else if (sender == ePrPresentedDocumentModeCode)
                linkPrPresentedDocumentModeCode_Click(null, null);
            else if (sender == ePrCountryCode)
                linkPrCountryCode_Click(null, null);
        }

        /// <summary>
        /// Gives initial keyboard focus to the customs procedure editor once the control has
        /// loaded.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            eCustomsProcedure.Focus();
        }
        /// <summary>
        /// These three buttons open dictionary 26 with no target object. linkLang_Click,
        /// linkLang1_Click and linkLang2_Click instead pass the record, the declarant or the
        /// carrier.
        /// </summary>
        private void bLang_Click(object sender, RoutedEventArgs e)
        {
            Dictionarys.GetDictionary(26).Exec(null, null);
        }
        private void bDeclarantLang_Click(object sender, RoutedEventArgs e)
        {
            Dictionarys.GetDictionary(26).Exec(null, null);
        }
        private void bCarrierLang_Click(object sender, RoutedEventArgs e)
        {
            Dictionarys.GetDictionary(26).Exec(null, null);
        }
        private void linkLang_Click(object sender, RoutedEventArgs e)
        {
            Dictionarys.GetDictionary(26).Exec(DataSource, null);
        }

        /// <summary>
        /// Country lookups take the record's document date from GTDService and the object to fill,
        /// here DispatchCountry.
        /// </summary>
        private void linkDispatchCountryCode_Click(object sender, RoutedEventArgs e)
        {
            DateTime dt = GTDService.GetDocumentDate(DataSource);
            Dictionarys.GetDictionary(1, dt).Exec(DataSource.DispatchCountry, null);
        }
        private void linkDestinationCountryCode_Click(object sender, RoutedEventArgs e)
        {
            DateTime dt = GTDService.GetDocumentDate(DataSource);
            Dictionarys.GetDictionary(1, dt).Exec(DataSource.DestinationCountry, null);
        }
        /// <summary>
        /// The currency lookup fills InvocesCostCurrency, the object the currency code editor binds
        /// to.
        /// </summary>
        private void linkInvoicedCostCurrencyCode_Click(object sender, RoutedEventArgs e)
        {
            DateTime dt = GTDService.GetDocumentDate(DataSource);
            Dictionarys.GetDictionary(12, dt).Exec(DataSource.InvocesCostCurrency, null);
        }

        /// <summary>
        /// The BIN and RNN links open the same lookup on the whole Declarant object, without a
        /// date.
        /// </summary>
        private void linkDeclarantBIN_Click(object sender, RoutedEventArgs e)
        {
            Dictionarys.GetDictionary(20).Exec(DataSource.Declarant, null);
        }
        /// <summary>
        /// The category and KATO lookups fill Declarant.ITN, the object those two editors bind to.
        /// </summary>
        private void linkDeclarantCategory_Click(object sender, RoutedEventArgs e)
        {
            DateTime dt = GTDService.GetDocumentDate(DataSource);
            Dictionarys.GetDictionary(28, dt).Exec(DataSource.Declarant.ITN, null);
        }
        private void linkDeclarantKATO_Click(object sender, RoutedEventArgs e)
        {
            DateTime dt = GTDService.GetDocumentDate(DataSource);
            Dictionarys.GetDictionary(29, dt).Exec(DataSource.Declarant.ITN, null);
        }
        private void linkDeclarantRNN_Click(object sender, RoutedEventArgs e)
        {
            Dictionarys.GetDictionary(20).Exec(DataSource.Declarant, null);
        }
        /// <summary>
        /// Fills the declarant address's Country, which the declarant country code and name editors
        /// both display.
        /// </summary>
        private void linkDeclarantCountryCode_Click(object sender, RoutedEventArgs e)
        {
            DateTime dt = GTDService.GetDocumentDate(DataSource);
            Dictionarys.GetDictionary(1, dt).Exec(DataSource.Declarant.Address.Country, null);
        }
        /// <summary>
        /// The document code and issuing organisation lookups both work on the declarant's
        /// IdentityCard, without a date.
        /// </summary>
        private void linkDeclarantDocumentCode_Click(object sender, RoutedEventArgs e)
        {
            Dictionarys.GetDictionary(23).Exec(DataSource.Declarant.IdentityCard, null);
        }
        private void linkDeclarantOrgName_Click(object sender, RoutedEventArgs e)
        {
            Dictionarys.GetDictionary(24).Exec(DataSource.Declarant.IdentityCard, null);
        }

        /// <summary>
        /// Carrier lookups mirror the declarant ones, targeting Carrier, its ITN, its address
        /// country and its identity card.
        /// </summary>
        private void linkCarrierBIN_Click(object sender, RoutedEventArgs e)
        {
            Dictionarys.GetDictionary(20).Exec(DataSource.Carrier, null);
        }
        private void linkCarrierCategory_Click(object sender, RoutedEventArgs e)
        {
            DateTime dt = GTDService.GetDocumentDate(DataSource);
            Dictionarys.GetDictionary(28, dt).Exec(DataSource.Carrier.ITN, null);
        }
        private void linkCarrierRNN_Click(object sender, RoutedEventArgs e)
        {
            Dictionarys.GetDictionary(20).Exec(DataSource.Carrier, null);
        }
        private void linkCarrierKato_Click(object sender, RoutedEventArgs e)
        {
            DateTime dt = GTDService.GetDocumentDate(DataSource);
            Dictionarys.GetDictionary(29, dt).Exec(DataSource.Carrier.ITN, null);
        }
        private void linkCarrierCountryCode_Click(object sender, RoutedEventArgs e)
        {
            DateTime dt = GTDService.GetDocumentDate(DataSource);
            Dictionarys.GetDictionary(1, dt).Exec(DataSource.Carrier.Address.Country, null);
        }
        private void linkCarrierDocCode_Click(object sender, RoutedEventArgs e)
        {
            Dictionarys.GetDictionary(23).Exec(DataSource.Carrier.IdentityCard, null);
        }
        private void linkCarrierDocOrg_Click(object sender, RoutedEventArgs e)
        {
            Dictionarys.GetDictionary(24).Exec(DataSource.Carrier.IdentityCard, null);
        }

        /// <summary>
        /// Fills the forwarder address's Country, which both forwarder country editors display.
        /// </summary>
        private void linkForwarderCountryCode_Click(object sender, RoutedEventArgs e)
        {
            DateTime dt = GTDService.GetDocumentDate(DataSource);
            Dictionarys.GetDictionary(1, dt).Exec(DataSource.Forwarder.Address.Country, null);
        }

        /// <summary>
        /// The driver country lookup fills RegCountry. The driver document lookups below work on
        /// the driver's IdentityCard.
        /// </summary>
        private void linkDriverCountryCode_Click(object sender, RoutedEventArgs e)
        {
            DateTime dt = GTDService.GetDocumentDate(DataSource);
            Dictionarys.GetDictionary(1, dt).Exec(DataSource.Driver.RegCountry, null);
        }
        private void linkDriverDocCode_Click(object sender, RoutedEventArgs e)
        {
            Dictionarys.GetDictionary(23).Exec(DataSource.Driver.IdentityCard, null);
        }
        private void linkDriverDocOrg_Click(object sender, RoutedEventArgs e)
        {
            Dictionarys.GetDictionary(24).Exec(DataSource.Driver.IdentityCard, null);
        }

        /// <summary>
        /// The mode and national-country lookups both target the Transport object itself rather
        /// than a focused row.
        /// </summary>
        private void linkTransportModeCode_Click(object sender, RoutedEventArgs e)
        {
            DateTime dt = GTDService.GetDocumentDate(DataSource);
            Dictionarys.GetDictionary(13, dt).Exec(DataSource.Transport, null);
        }
        private void linkTransportNationalCountryCode_Click(object sender, RoutedEventArgs e)
        {
            DateTime dt = GTDService.GetDocumentDate(DataSource);
            Dictionarys.GetDictionary(1, dt).Exec(DataSource.Transport, null);
        }
        /// <summary>
        /// Works on the focused transport row; without one, no lookup opens.
        /// </summary>
        private void linkTransportMeansNationalCode_Click(object sender, RoutedEventArgs e)
        {
            TransportItem focusedItem = gridTransport.GetFocusedRow() as TransportItem;
            if (focusedItem != null)
            {
                DateTime dt = GTDService.GetDocumentDate(DataSource);
                Dictionarys.GetDictionary(1, dt).Exec(focusedItem, null);
            }
        }

        /// <summary>
        /// Passes the view's focused row as an untyped object, so whatever row object the grid
        /// holds goes to the lookup. Nothing opens when no row is focused.
        /// </summary>
        private void PrecedingDocumentModeCode_Click(object sender, RoutedEventArgs e)
        {
            if (gridPrecedingDocument.View.FocusedRow != null)
            {
                DateTime dt = GTDService.GetDocumentDate(DataSource);
                Dictionarys.GetDictionary(33, dt).Exec(gridPrecedingDocument.View.FocusedRow, null);
            }
        }
        /// <summary>
        /// Opens the same lookup and arguments as OpenSpr, but fills the focused preceding document
        /// instead of PBBorderCustoms.
        /// </summary>
        private void linkPrecedingDocumentCustomsCode_Click(object sender, RoutedEventArgs e)
        {
            if (gridPrecedingDocument.View.FocusedRow != null)
            {
                DateTime dt = GTDService.GetDocumentDate(DataSource);
                Dictionarys.GetDictionary(14, 570, dt).Exec(gridPrecedingDocument.View.FocusedRow, null);
            }
        }
        /// <summary>
        /// The country lookup fills the focused preceding-document row directly.
        /// </summary>
        private void linkCustomsContryCode_Click(object sender, RoutedEventArgs e)
        {
            if (gridPrecedingDocument.View.FocusedRow != null)
            {
                DateTime dt = GTDService.GetDocumentDate(DataSource);
                Dictionarys.GetDictionary(1, dt).Exec(gridPrecedingDocument.View.FocusedRow, null);
            }
        }

        /// <summary>
        /// Fills the MeasureUnitQualifier of the focused preceding document, not the row itself.
        /// </summary>
        private void linkMeasureUnitQualifierCode_Click(object sender, RoutedEventArgs e)
        {
            PrecedingDocumentItem focusedItem = gridPrecedingDocument.GetFocusedRow() as PrecedingDocumentItem;
            if (focusedItem != null)
            {
                DateTime dt = GTDService.GetDocumentDate(DataSource);
                Dictionarys.GetDictionary(2, dt).Exec(focusedItem.MeasureUnitQualifier, null);
            }
        }

        /// <summary>
        /// Presented-document lookups need a focused PresentedDocumentsItem, and both of them fill
        /// that row.
        /// </summary>
        private void linkPrPresentedDocumentModeCode_Click(object sender, RoutedEventArgs e)
        {
            PresentedDocumentsItem focusedItem = gridPresentedDocument.GetFocusedRow() as PresentedDocumentsItem;
            if (focusedItem != null)
            {
                DateTime dt = GTDService.GetDocumentDate(DataSource);
                Dictionarys.GetDictionary(33, dt).Exec(focusedItem, null);
            }
        }
        private void linkPrCountryCode_Click(object sender, RoutedEventArgs e)
        {
            PresentedDocumentsItem focusedItem = gridPresentedDocument.GetFocusedRow() as PresentedDocumentsItem;
            if (focusedItem != null)
            {
                DateTime dt = GTDService.GetDocumentDate(DataSource);
                Dictionarys.GetDictionary(1, dt).Exec(focusedItem, null);
            }
        }
        /// <summary>
        /// Supplies the unbound NumRow column. The value is the row handle for that list index plus
        /// one, so the row with handle 0 shows 1 and numbering follows the grid's row handles
        /// rather than list order. Other columns and set requests are ignored.
        /// </summary>
        private void gridTransport_CustomUnboundColumnData(object sender, GridColumnDataEventArgs e)
        {
            if (e.Column.FieldName == "NumRow" && e.IsGetData)
            {
                e.Value = gridTransport.GetRowHandleByListIndex(e.ListSourceRowIndex) + 1;
            }
        }
        /// <summary>
        /// Same numbering rule as the transport grid.
        /// </summary>
        private void gridPrecedingDocument_CustomUnboundColumnData(object sender, GridColumnDataEventArgs e)
        {
            if (e.Column.FieldName == "NumRow" && e.IsGetData)
            {
                e.Value = gridPrecedingDocument.GetRowHandleByListIndex(e.ListSourceRowIndex) + 1;
            }
        }
        /// <summary>
        /// Same numbering rule as the transport grid.
        /// </summary>
        private void gridPresentedDocument_CustomUnboundColumnData(object sender, GridColumnDataEventArgs e)
        {
            if (e.Column.FieldName == "NumRow" && e.IsGetData)
            {
                e.Value = gridPresentedDocument.GetRowHandleByListIndex(e.ListSourceRowIndex) + 1;
            }
        }
        /// <summary>
        /// Language lookup for the declarant object; linkLang2_Click does the same for the carrier.
        /// </summary>
        private void linkLang1_Click(object sender, RoutedEventArgs e)
        {
            Dictionarys.GetDictionary(26).Exec(DataSource.Declarant, null);
        }
        private void linkLang2_Click(object sender, RoutedEventArgs e)
        {
            Dictionarys.GetDictionary(26).Exec(DataSource.Carrier, null);
        }
        /// <summary>
        /// GotFocus bubbles, so this runs when any element inside a list panel takes focus. If that
        /// panel's list is empty, one new row is added and focused, giving the grid a row to type
        /// into.
        /// </summary>
        private void Canvas_GotFocus(object sender, RoutedEventArgs e)
        {
            if (sender == cnvTS)
            {
                if (DataSource.Transport.List.Count == 0)
                {
                    DataSource.Transport.List.Add(new TransportItem(DataSource));
                    gridTransport.View.FocusedRow = DataSource.Transport.List[0];
                }
            }
            else if (sender == cnvPresentedDocuments)
            {
                if (DataSource.PresenredDocuments.List.Count == 0)
                {
                    DataSource.PresenredDocuments.List.Add(new PresentedDocumentsItem(DataSource));
                    gridPresentedDocument.View.FocusedRow = DataSource.PresenredDocuments.List[0];
                }
            }
            else if (sender == cnvPrecedingDocument)
            {
                if (DataSource.PrecedingDocuments.List.Count == 0)
                {
                    DataSource.PrecedingDocuments.List.Add(new PrecedingDocumentItem(DataSource));
                    gridPrecedingDocument.View.FocusedRow = DataSource.PrecedingDocuments.List[0];
                }
            }
        }
        /// <summary>
        /// Runs before focus leaves a list panel. A null NewFocus returns early, as does focus
        /// moving to an element inside the same panel. Otherwise the panel's list has its blank
        /// rows removed, and a new focus target that is not a FrameworkElement counts as outside.
        /// </summary>
        private void Canvas_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (e.NewFocus == null)
                return;

            FrameworkElement hlpFocus = e.NewFocus as FrameworkElement;
            if (sender == cnvTS)
            {
                if (hlpFocus != null && IsChild(cnvTS, hlpFocus))
                    return;

                DataSource.Transport.RemoveBlankRows();
            }
            else if (sender == cnvPresentedDocuments)
            {
                if (hlpFocus != null && IsChild(cnvPresentedDocuments, hlpFocus))
                    return;

                DataSource.PresenredDocuments.RemoveBlankRows();
            }
            else if (sender == cnvPrecedingDocument)
            {
                if (hlpFocus != null && IsChild(cnvPrecedingDocument, hlpFocus))
                    return;

                DataSource.PrecedingDocuments.RemoveBlankRows();
            }
        }

        /// <summary>
        /// Depth-first search of the visual tree under parent. Returns true when element is parent
        /// itself or any visual descendant, and false when either argument is null. Children
        /// reachable only through the logical tree are not found, so focus moving to them counts as
        /// leaving the panel.
        /// </summary>
        public static bool IsChild(DependencyObject parent, DependencyObject element)
        {
            if (parent != null && element != null)
            {
                if (parent == element)
                    return true;

                // Each child is checked directly and then searched recursively, so the first match
                // anywhere ends the search.
                int count = VisualTreeHelper.GetChildrenCount(parent);
                for (int i = 0; i < count; i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                    if (child == element)
                    {
                        return true;
                    }

                    bool ischild = IsChild(child, element);
                    if (ischild)
                        return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Resets only the code and name of the declarant's identity document. Number, series, date
        /// and issuer keep their values.
        /// </summary>
        private void bClearCodeDocDeclarant_Click(object sender, RoutedEventArgs e)
        {
            DataSource.Declarant.IdentityCard.IdentityCardCode = 0;
            DataSource.Declarant.IdentityCard.IdentityCardName = "";
        }
        /// <summary>
        /// Same partial reset for the carrier's identity document.
        /// </summary>
        private void bClearCodeDocCarrier_Click(object sender, RoutedEventArgs e)
        {
            DataSource.Carrier.IdentityCard.IdentityCardCode = 0;
            DataSource.Carrier.IdentityCard.IdentityCardName = "";
        }
        /// <summary>
        /// Same partial reset for the driver's identity document.
        /// </summary>
        private void bClearCodeDocDriver_Click(object sender, RoutedEventArgs e)
        {
            DataSource.Driver.IdentityCard.IdentityCardCode = 0;
            DataSource.Driver.IdentityCard.IdentityCardName = "";
        }

        //1.5.0 Переходный период с 01.07.2024 по 01.09.2024
        public ScrollViewer Scroll { get; set; }
        /// <summary>
        /// Scroll is assigned from outside; while it is null, nothing scrolls.
        /// </summary>
        private void ScrollToEnd()
        {
            if (Scroll != null)
            {
                Scroll.ScrollToEnd();
            }
        }
        /// <summary>
        /// Opening sets the control to 1725 + 48 = 1773, the main row to 1763 and border1 to 163,
        /// then scrolls the host to its end. The collapsed handler uses 1725 - 88 = 1637, 1627 and
        /// 27, so the control and border1 both change by 136 and the rest of the layout keeps its
        /// height.
        /// </summary>
        private void expander1_Expanded(object sender, RoutedEventArgs e)
        {
            var height = 1725 + 48;

            this.Height = height;
            rowMain.Height = new GridLength(height - 10);
            border1.Height = 163;

            ScrollToEnd();
        }
        /// <summary>
        /// Also called directly from DataSourceChanged with null arguments, so it must not rely on
        /// sender or e.
        /// </summary>
        private void expander1_Collapsed(object sender, RoutedEventArgs e)
        {
            var height = 1725 - 88;

            this.Height = height; ;
            rowMain.Height = new GridLength(height - 10);
            border1.Height = 27;
        }

        /// <summary>
        /// The name and code links for the border customs office both go through OpenSpr.
        /// </summary>
        private void linkNameTO_Click(object sender, RoutedEventArgs e)
        {
            OpenSpr();
        }
        private void linkCodeTO_Click(object sender, RoutedEventArgs e)
        {
            OpenSpr();
        }

        /// <summary>
        /// Fills PBBorderCustoms from the lookup for the record's document date. The three border
        /// customs editors are bound TwoWay to that object, and a non-empty result opens the
        /// expander on the next rebind.
        /// </summary>
        private void OpenSpr()
        {
            DateTime dt = GTDService.GetDocumentDate(DataSource);
            Dictionarys.GetDictionary(14, 570, dt).Exec(DataSource.PBBorderCustoms, null);
        }

        /// <summary>
        /// Index 1 shows the ru group, and index 2 the bl group. Any other index, including -1 for
        /// no selection, shows the itn group together with BIN_carrier. The method returns early
        /// while the named elements are still null, since SelectionChanged can fire while the XAML
        /// is still loading.
        /// </summary>
        private void country_Carrier_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (groupBox_itn_carrier == null || groupBox_itn_carrier == null || groupBox_bl_carrier == null)
                return;


            switch (country_Carrier.SelectedIndex)
            {
                case 1:
                    groupBox_itn_carrier.Visibility = Visibility.Collapsed;
                    groupBox_ru_carrier.Visibility = Visibility.Visible;
                    groupBox_bl_carrier.Visibility = Visibility.Collapsed;
                    BIN_carrier.Visibility = Visibility.Collapsed;
                    break;
                case 2:
                    groupBox_itn_carrier.Visibility = Visibility.Collapsed;
                    groupBox_ru_carrier.Visibility = Visibility.Collapsed;
                    groupBox_bl_carrier.Visibility = Visibility.Visible;
                    BIN_carrier.Visibility = Visibility.Collapsed;
                    break;
                default:
                    groupBox_itn_carrier.Visibility = Visibility.Visible;
                    groupBox_ru_carrier.Visibility = Visibility.Collapsed;
                    groupBox_bl_carrier.Visibility = Visibility.Collapsed;
                    BIN_carrier.Visibility = Visibility.Visible;
                    break;
            }
        }

        /// <summary>
        /// Same index mapping for the declarant: 1 shows the ru group, 2 the bl group, and anything
        /// else the kz group with Bin_declarant.
        /// </summary>
        private void country_declarant_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (groupBox_eDeclarant_kz == null || groupBox_eDeclarant_ru == null || groupBox_eDeclarant_bl == null)
                return;

            switch (country_declarant.SelectedIndex)
            {
                case 1:
                    groupBox_eDeclarant_kz.Visibility = Visibility.Collapsed;
                    groupBox_eDeclarant_ru.Visibility = Visibility.Visible;
                    groupBox_eDeclarant_bl.Visibility = Visibility.Collapsed;
                    Bin_declarant.Visibility = Visibility.Collapsed;
                    break;
                case 2:
                    groupBox_eDeclarant_kz.Visibility = Visibility.Collapsed;
                    groupBox_eDeclarant_ru.Visibility = Visibility.Collapsed;
                    groupBox_eDeclarant_bl.Visibility = Visibility.Visible;
                    Bin_declarant.Visibility = Visibility.Collapsed;
                    break;
                default:
                    groupBox_eDeclarant_kz.Visibility = Visibility.Visible;
                    groupBox_eDeclarant_ru.Visibility = Visibility.Collapsed;
                    groupBox_eDeclarant_bl.Visibility = Visibility.Collapsed;
                    Bin_declarant.Visibility = Visibility.Visible;
                    break;
            }
        }

        /// <summary>
        /// Fills the focused transport row from dictionary 58 without a date, then moves focus to
        /// the mark code editor. That editor's link in turn moves focus on to the national code
        /// editor.
        /// </summary>
        private void linkTransportKindCode_Click(object sender, RoutedEventArgs e)
        {
            TransportItem focusedItem = gridTransport.GetFocusedRow() as TransportItem;
            if (focusedItem != null)
            {
                Dictionarys.GetDictionary(58).Exec(focusedItem, null);
                eTransportMarkCode.Focus();
            }
        }

        /// <summary>
        /// Second step of that sequence: the dated lookup fills the focused row, then focus goes to
        /// the national code editor.
        /// </summary>
        private void linkTransportMarkCode_Click(object sender, RoutedEventArgs e)
        {
            TransportItem focusedItem = gridTransport.GetFocusedRow() as TransportItem;
            if (focusedItem != null)
            {
                DateTime dt = GTDService.GetDocumentDate(DataSource);
                Dictionarys.GetDictionary(59, dt).Exec(focusedItem, null);
                eTransportMeansNationalCode.Focus();
            }
        }

        /// <summary>
        /// Sorts the presented documents by PrPresentedDocumentModeCode and refills the same list
        /// instance, so the record keeps its list object. OrderBy is stable, so rows with equal
        /// codes keep their earlier order: codes B1, A, B2 become A, B1, B2.
        /// </summary>
        private void bSort_click(object sender, RoutedEventArgs e)
        {
            List<PresentedDocumentsItem> lstItems = DataSource.PresenredDocuments.List.OrderBy
                (s => s.PrPresentedDocumentModeCode).ToList();

            // The sorted copy is taken before Clear, so emptying the list loses no items.
            DataSource.PresenredDocuments.List.Clear();

            foreach (PresentedDocumentsItem item in lstItems)
            {
                DataSource.PresenredDocuments.List.Add(item);
            }
            // ItemsSource is reassigned to the same list so the grid shows the new order.
            gridPresentedDocument.ItemsSource = DataSource.PresenredDocuments.List;


        }
    }
}
