/*
 * Edits the shipment and goods sections of a BrokerDataClasses.MDP.MDP document through a
 * two-level navigator: ShipmentIndex picks one ShipmentInfo, GoodyIndex picks one MDPGoods inside
 * it, and each change rebinds the editors and grids to the chosen object. Control runs from
 * DataSource to the ShipmentIndex setter, then DoLinkShipment, then the GoodyIndex setter, then
 * DoLinkGoody, so the shipment index must be stored before any goods is looked up. Button handlers
 * add, delete and step through shipments, goods and their row lists, and F2 routes an editor to
 * its lookup dialog. Focus handlers add a blank row when a grid area is entered and strip blank
 * rows when it is left. Copy and paste of document rows go through two buffer fields shared by the
 * menu handlers.
 */
using Broker.SprDlg;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using BaseDict;
using System.Windows.Threading;
using BrokerDataClasses.MDP;
using DevExpress.Xpf.Editors;
using CommonControl;
using Service = BrokerDataClasses.Service;
using PresentedDocumentsItem = BrokerDataClasses.ExpresDT.PresentedDocumentsItem;

namespace Broker.MDP
{
    /// <summary>
    /// Логика взаимодействия для MDPDopList2.xaml
    /// </summary>
    public partial class MDPDopList2 : UserControl   
    {
        /// <summary>
        /// Copy buffer for one preceding-document row: itemCopy_Click stores a reference to the
        /// focused row here, itemPastCopy_Click copies its values into a new row and sets the field
        /// back to null, and RefreshContextMenuForGrid enables the paste item only while it is
        /// non-null.
        /// </summary>
        public BrokerDataClasses.MDP.PrecedingDocumentItem PrecedingDocument_bufer;
        /// <summary>
        /// Same buffer for the presented-documents grid; because only a reference is kept, edits
        /// made to the source row between copy and paste show up in the pasted row.
        /// </summary>
        public PresentedDocumentsItem PrecededDocument_bufer;
        #region VARIABLES



        protected LayerManager fLayerManager;

        public LayerManager LayerManager
        {
            get { return fLayerManager; }
            set { fLayerManager = value; }
        }
        /// <summary>
        /// Maximum length applied to the consignor and consignee ShortName editors in
        /// DoLinkShipment: 120 characters while
        /// TransitionPeriodProperty.IsTransitionPeriodDateMDP507 is true, otherwise 50. It is read
        /// each time a shipment is linked, so a change of that flag takes effect at the next
        /// shipment switch.
        /// </summary>
        public int MaxCapacity
        {
            get 
            {
                if (BrokerDataClasses.AppData.Properties.TransitionPeriodProperty.IsTransitionPeriodDateMDP507)
                {
                    return 120;
                }
                else
                { return 50; }
            }//SPR-6502 - добавлено условие, если действует переходный период
        }
        #endregion
        #region INIT
        public MDPDopList2()
        {
            InitializeComponent();
            // Gives both identity-card date editors DateTime.MinValue as their null value, so a
            // date left at MinValue is treated by the editor as empty rather than shown as a date.
            eConsignorDocDate.NullValue = DateTime.MinValue;
            eConsigneeDocDate.NullValue = DateTime.MinValue;
          
            // When this transition flag is set the document-kind editor is collapsed; DoLinkGoody
            // still binds it, so the value stays in the goods but cannot be seen or edited.
            if(BrokerDataClasses.AppData.Properties.TransitionPeriodProperty.IsTransitionPeriodDateMDP_5_8_0) // SPR-11013
            {
                eDocumentKind.Visibility = Visibility.Collapsed;
            }

            // Both copy buffers are still null at this point, so this call starts the control with
            // both paste menu items disabled.
            RefreshContextMenuForGrid();

        }
        #endregion
        #region Property
        public static readonly DependencyProperty DataSourceProperty;
        /// <summary>
        /// Registers DataSource as a dependency property of type MDP with DataSourceChanged as its
        /// change callback, so every new value, whether set from code or from a XAML binding, goes
        /// through the relinking in that callback.
        /// </summary>
        static MDPDopList2()
        {
            PropertyMetadata p = new PropertyMetadata(DataSourceChanged);
            DataSourceProperty = DependencyProperty.Register("DataSource", typeof(BrokerDataClasses.MDP.MDP), typeof(MDPDopList2), p);
        }

        public BrokerDataClasses.MDP.MDP DataSource
        {
            get
            {
                // Returns null when the stored value is not an MDP.
                return GetValue(DataSourceProperty) as BrokerDataClasses.MDP.MDP;
            }
            set { SetValue(DataSourceProperty, value); }
        }

        /// <summary>
        /// Runs on every new DataSource value: it subscribes to the new document's ResetBindingMDP
        /// event, then selects shipment 0, which through the ShipmentIndex setter links that
        /// shipment and its goods 0. The new document must therefore hold at least one shipment
        /// with at least one goods item before it is assigned. A handler is added for each document
        /// assigned and none is removed here.
        /// </summary>
        private static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Stores the sender in the static fThis; the calls below go through it, so they act on
            // the control whose property changed.
            fThis = sender as MDPDopList2;
            BrokerDataClasses.MDP.MDP mdp = (BrokerDataClasses.MDP.MDP)e.NewValue;
            mdp.ResetBindingMDP += new EventHandler(fThis.data_ResetBindingMDP);
            fThis.ShipmentIndex= 0;
            fThis.UpdateShipmentCount();
        }
        #endregion
        /// <summary>
        /// Static, so one field is shared by every instance of this control; it holds whichever
        /// instance last received a DataSource.
        /// </summary>
        private static MDPDopList2 fThis;
        /// <summary>
        /// Backing fields for the two indices; assign through the properties instead, since only
        /// the setters rebind the editors and update the displayed numbers.
        /// </summary>
        private int fShipmentIndex;
        private int fGoodyIndex;
        /// <summary>
        /// Handles the document's ResetBindingMDP event by jumping to the last shipment and
        /// refreshing the count. With 4 shipments it selects index 3; with an empty list Count-1 is
        /// -1, which the setter clamps to 0.
        /// </summary>
        void data_ResetBindingMDP(object sender, EventArgs e)
        {
            this.ShipmentIndex = this.DataSource.ShipmentInfo.Count-1;
            this.UpdateShipmentCount();
        }

        public event EventHandler ShipmentIndexChanged;
        /// <summary>
        /// Zero-based position of the shown shipment. The setter clamps negatives to 0 but has no
        /// upper check, so callers such as bNextShipment_Click keep it below ShipmentInfo.Count.
        /// Any assignment, even of the current value, relinks every shipment editor, resets the
        /// goods to index 0, updates the 1-based number shown and raises ShipmentIndexChanged.
        /// </summary>
        public int ShipmentIndex
        {
            get { return fShipmentIndex; }
            set
            {
                value = value < 0 ? 0 : value;
                // Stored before DoLinkShipment because code reached from it, such as
                // UpdateGoodyCount and the radio-button Checked handlers fired by setting
                // IsChecked, looks the shipment up through ShipmentIndex.
                fShipmentIndex = value;
                ShipmentInfo shipment = GetShipment(value);
                DoLinkShipment(shipment);
                // Has to follow the shipment link: GetGoody resolves goods through the shipment at
                // ShipmentIndex, so this links goods 0 of the new shipment, which therefore needs
                // at least one goods item.
                this.GoodyIndex = 0;
                // Shows the index as a 1-based number: index 0 is shown as "1".
                eSelectedShipment.Text = (fShipmentIndex + 1).ToString();
                if (ShipmentIndexChanged != null)
                    ShipmentIndexChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// Zero-based position of the shown goods item within the current shipment. Negatives clamp
        /// to 0, which lets bDeleteGoody_Click decrement after removing item 0 and land on the new
        /// first item; there is no upper check.
        /// </summary>
        public int GoodyIndex
        {
            get { return fGoodyIndex; }
            set
            {
                fGoodyIndex = value < 0 ? 0 : value;
                MDPGoods goody = GetGoody(fGoodyIndex);
                DoLinkGoody(goody);
                eGoodyNum.Text = (fGoodyIndex + 1).ToString();
            }
        }


        /// <summary>
        /// Shows the number of shipments in the document; called after adds and deletes because the
        /// ShipmentIndex setter does not update it.
        /// </summary>
        public void UpdateShipmentCount()
        {
            this.eCountShipments.Text = DataSource.ShipmentInfo.Count.ToString();
        }

        /// <summary>
        /// Shows the goods count of the shipment at ShipmentIndex; DoLinkShipment calls it last,
        /// and the goods add and delete handlers call it after changing the list.
        /// </summary>
        public void UpdateGoodyCount()
        {
            ShipmentInfo shipment = GetShipment(ShipmentIndex);
            eCountGoodys.Text = shipment.Goods.Count.ToString();
        }

        /// <summary>
        /// Looks the goods up in the shipment at the current ShipmentIndex, not in a shipment
        /// passed in, and does no bounds check on index.
        /// </summary>
        private MDPGoods GetGoody(int index)
        {
            ShipmentInfo shipment = GetShipment(ShipmentIndex);
            return shipment.Goods[index];
        }


        /// <summary>
        /// Goods object most recently linked by DoLinkGoody, which bSort_click sorts; it stays null
        /// until a goods item has been linked.
        /// </summary>
        private BrokerDataClasses.MDP.MDPGoods MdpGoods; 
        /// <summary>
        /// Points every goods editor and grid at the given goods by building a fresh Binding for
        /// each editor; SetBinding replaces the previous binding, so the editors stop writing to
        /// the goods shown before. A null argument leaves all bindings as they were. Bindings
        /// without an explicit mode use each target property's default, while GoodyNum is OneWay so
        /// the number is display only.
        /// </summary>
        public  void DoLinkGoody(MDPGoods data)
        {

            if (data == null)
                return;
            // Remembered for bSort_click, which works on this object rather than going through
            // GetGoody.
            MdpGoods = data;
            Binding b = new Binding("GoodyNum"); b.Source = data; b.Mode = BindingMode.OneWay;
            eGoodsNumeric.SetBinding(TextEdit.EditValueProperty, b);
            b = new Binding("TNVEDCode"); b.Source = data; eGoodsTNVEDCode.SetBinding(TextEdit.EditValueProperty, b);
            b = new Binding("Description"); b.Source = data; eGoodsDescription.SetBinding(TextEdit.EditValueProperty, b);
            b = new Binding("Quantity"); b.Source = data; eSupplementaryGoodsQuantity.SetBinding(NumericEdit.EditValueProperty, b);
            b = new Binding("GrossWeight"); b.Source = data; eGrossWeightQuantity.SetBinding(NumericEdit.EditValueProperty, b);
            b = new Binding("NetWeight"); b.Source = data; eNetWeightQuantity.SetBinding(NumericEdit.EditValueProperty, b);
            // Unit and currency editors bind to the Code of the EdIzm and Currency objects held
            // now; if the goods later replaces those objects, the editors keep pointing at the old
            // ones until the goods is linked again.
            b = new Binding("Code"); b.Source = data.EdIzm; eSupplementaryMeasureUnitCode.SetBinding(TextEdit.EditValueProperty, b);
            b = new Binding("InvoicedCost"); b.Source = data; eInvoicedCost.SetBinding(NumericEdit.EditValueProperty, b);
            b = new Binding("Code"); b.Source = data.Currency; eInvoicedCostCurrencyCode.SetBinding(TextEdit.EditValueProperty, b);
            b = new Binding("DocumentKind"); b.Source = data; eDocumentKind.SetBinding(TextEdit.EditValueProperty, b);
            b = new Binding("PrecedingDocumentNumber"); b.Source = data; ePrecedingDocumentNumber.SetBinding(TextEdit.EditValueProperty, b);

            // The preceding-documents grid is rebound only when the goods carries that collection;
            // its IsEnabled then follows the collection's HasItems property through a OneWay
            // binding. The presented-documents block below follows the same pattern.
            if (data.PrecedingDocuments != null)
            { 
                gridPrecedingDocument.ItemsSource = data.PrecedingDocuments.List;
                Binding bCountRows = new Binding("HasItems");
                bCountRows.Source = data.PrecedingDocuments;
                bCountRows.Mode = BindingMode.OneWay;
                gridPrecedingDocument.SetBinding(UIElement.IsEnabledProperty, bCountRows);
            }

            if (data.PresenredDocuments != null)
            {
                gridPresentedDocument.ItemsSource = data.PresenredDocuments.List;
                Binding bCountRows = new Binding("HasItems");
                bCountRows.Source = data.PresenredDocuments;
                bCountRows.Mode = BindingMode.OneWay;
                gridPresentedDocument.SetBinding(UIElement.IsEnabledProperty, bCountRows);
            }
            b = new Binding("TTNNumber"); b.Source = data; eTTNNumber.SetBinding(TextEdit.EditValueProperty, b);
            b = new Binding("Language"); b.Source = data; eLanguage.SetBinding(TextEdit.EditValueProperty, b);
            // The places and packing grids get the lists directly; their detail editors are
            // rebound separately by the FocusedRowChanged handlers whenever the focused row moves.
            gridPlacesInfo.ItemsSource =data.PlacesInfo.List;
            gridPackingInfo.ItemsSource = data.PackingInfo.List;
            
        }

        
        /// <summary>
        /// Rebinds every shipment editor (container, consignor, consignee, destination, identity
        /// marks) to the given shipment, then refreshes the goods count. Consignor and consignee
        /// use the same layout: radio buttons from IsOrganization, name and code fields, the
        /// country selector, country-specific identifiers, address, contacts and identity card. A
        /// null shipment leaves everything as it was.
        /// </summary>
        private void DoLinkShipment(ShipmentInfo data)
        {
            if (data == null)
                return;


            Binding b = new Binding("ContainerIndicator"); b.Source = data;
            this.eContainerIndicator.SetBinding(CheckEdit.IsCheckedProperty, b);
            b = new Binding("ContainerID"); b.Source = data; this.eContainerID.SetBinding(TextEdit.EditValueProperty, b);
            b = new Binding("TotalPlacesQuantity"); b.Source = data; this.eTotalPlaceQuantity.SetBinding(NumericEdit.EditValueProperty, b);


            // Radio states are set in code rather than bound; setting IsChecked raises the Checked
            // handlers, which write IsOrganization back from the organization button, so the
            // stored value stays the same.
            if (data.Consignor.IsOrganization)
            {
                this.rbConsignorOrganization.IsChecked = true;
                this.rbConsignorFiz.IsChecked = false;
            }
            else
            {
                this.rbConsignorOrganization.IsChecked = false;
                this.rbConsignorFiz.IsChecked = true;
            }
            b = new Binding("OrganizationName"); b.Source = data.Consignor;
            this.eConsignorOrganizationName.SetBinding(TextEdit.EditValueProperty, b);
            b = new Binding("ShortName"); b.Source = data.Consignor;
            // MaxLength is set before binding, so the current MaxCapacity of 50 or 120 characters
            // applies to the value shown for this shipment.
            this.eConsignorShortName.MaxLength = this.MaxCapacity; //SPR-6502 - Здесь мы указали, сколько символов необходимо ввести в поля,  
            this.eConsignorShortName.SetBinding(TextEdit.EditValueProperty, b);
            b = new Binding("NameLang"); b.Source = data.Consignor;
            this.eConsignorLang.SetBinding(TextEdit.EditValueProperty, b);
            b = new Binding("BIN"); b.Source = data.Consignor;
            this.eConsignorBIN.SetBinding(TextEdit.EditValueProperty, b);
            // These four bind with the ITN object itself as Source, so they stay attached to that
            // ITN instance, whereas dotted paths further down such as ITN.RuIIN start at the
            // consignor and resolve ITN through the path.
            b = new Binding("Kat"); b.Source = data.Consignor.ITN;
            this.eConsignorCategory.SetBinding(TextEdit.EditValueProperty, b);
            b = new Binding("Kato"); b.Source = data.Consignor.ITN;
            this.eConsignorKato.SetBinding(TextEdit.EditValueProperty, b);
            b = new Binding("RNN"); b.Source = data.Consignor.ITN;
            this.eConsignorRNN.SetBinding(TextEdit.EditValueProperty, b);
            b = new Binding("Reserv"); b.Source = data.Consignor.ITN;
            this.eConsignorReserve.SetBinding(TextEdit.EditValueProperty, b);
            // SelectedIndex bound to IndexCountry drives country_Consignor_SelectionChanged, so
            // switching shipments also switches which identifier group is visible.
            b = new Binding("IndexCountry"); b.Source = data.Consignor;
            this.country_consignor.SetBinding(ComboBox.SelectedIndexProperty, b);

            b = new Binding("OGRN") { Source = data.Consignor };
            this.eConsignorOGRN.SetBinding(TextEdit.EditValueProperty, b);

            b = new Binding("ITN.RuIIN") { Source = data.Consignor };
            this.eConsignorINN.SetBinding(TextEdit.EditValueProperty, b);

            b = new Binding("ITN.KPP") { Source = data.Consignor };
            this.eConsignorKPP.SetBinding(TextEdit.EditValueProperty, b);

            b = new Binding("ITN.BIN") { Source = data.Consignor };
            this.eConsignorUNP.SetBinding(TextEdit.EditValueProperty, b);

            b = new Binding("RBIdentificationNumber") { Source = data.Consignor };
            this.eConsignorINN_bl.SetBinding(TextEdit.EditValueProperty, b);

            b = new Binding("PostalCode"); b.Source = data.Consignor.Address;
            this.eConsignorPostalCode.SetBinding(TextEdit.EditValueProperty, b);
            // Country code and name bind to the Country object the address holds at link time.
            b = new Binding("Code"); b.Source = data.Consignor.Address.Country;
            this.eConsignorCountryCode.SetBinding(TextEdit.EditValueProperty, b);
            b = new Binding("Name"); b.Source = data.Consignor.Address.Country;
            this.eConsignorCountryName.SetBinding(TextEdit.EditValueProperty, b);
            b = new Binding("Region"); b.Source = data.Consignor.Address;
            this.eConsignorObl.SetBinding(TextEdit.EditValueProperty, b);
            b = new Binding("City"); b.Source = data.Consignor.Address;
            this.eConsignorNPunkt.SetBinding(TextEdit.EditValueProperty, b);
            b = new Binding("StreetHouse"); b.Source = data.Consignor.Address;
            this.eConsignorStreetHouse.SetBinding(TextEdit.EditValueProperty, b);


            // The contacts editor takes the address's Contacts as its DataContext through a TwoWay
            // binding, so the bindings inside that editor resolve against that object.
            this.EContactsConsignor.SetBinding(DataContextProperty, new Binding("Contacts") { Source = data.Consignor.Address, Mode = BindingMode.TwoWay });

            
           

            

            // Identity-card fields; the date editor treats DateTime.MinValue as empty, as set in
            // the constructor.
            b = new Binding("IdentityCardType"); b.Source = data.Consignor.IdentityCard;
            this.eConsignorDocCode.SetBinding(TextEdit.EditValueProperty, b);
            b = new Binding("IdentityCardName"); b.Source = data.Consignor.IdentityCard;
            this.eConsignorDocName.SetBinding(TextEdit.EditValueProperty, b);
            b = new Binding("IdentityCardNumber"); b.Source = data.Consignor.IdentityCard;
            this.eConsignorDocNumber.SetBinding(TextEdit.EditValueProperty, b);
            b = new Binding("IdentityCardSeries"); b.Source = data.Consignor.IdentityCard;
            this.eConsignorDocSeries.SetBinding(TextEdit.EditValueProperty, b);
            b = new Binding("OrganizationName"); b.Source = data.Consignor.IdentityCard;
            this.eConsignorDocOrg.SetBinding(TextEdit.EditValueProperty, b);
            b = new Binding("IdentityCardDate"); b.Source = data.Consignor.IdentityCard;
            this.eConsignorDocDate.SetBinding(DateEditor.EditValueProperty, b);
            b = new Binding("IDNumberFizL"); b.Source = data.Consignor.IdentityCard;
            this.eConsignorDocIdFiz.SetBinding(TextEdit.EditValueProperty, b);


            // The consignee block repeats the consignor block field for field against
            // data.Consignee and the consignee editors, so a change to one block usually needs the
            // same change in the other.
            if (data.Consignee.IsOrganization)
            {
                this.rbConsigneeOrganization.IsChecked = true;
                this.rbConsigneeFiz.IsChecked = false;
            }
            else
            {
                this.rbConsigneeOrganization.IsChecked = false;
                this.rbConsigneeFiz.IsChecked = true;
            }
            b = new Binding("OrganizationName"); b.Source = data.Consignee;
            this.eConsigneeOrganizationName.SetBinding(TextEdit.EditValueProperty, b);
            b = new Binding("ShortName"); b.Source = data.Consignee;
            this.eConsigneeShortName.MaxLength = this.MaxCapacity; //SPR-6502 - Здесь мы указали, сколько символов необходимо ввести в поля,  
            this.eConsigneeShortName.SetBinding(TextEdit.EditValueProperty, b);
            b = new Binding("NameLang"); b.Source = data.Consignee;
            this.eConsigneeLang.SetBinding(TextEdit.EditValueProperty, b);
            b = new Binding("BIN"); b.Source = data.Consignee;
            this.eConsigneeBIN.SetBinding(TextEdit.EditValueProperty, b);
            b = new Binding("Kat"); b.Source = data.Consignee.ITN;
            this.eConsigneeCategory.SetBinding(TextEdit.EditValueProperty, b);
            b = new Binding("Kato"); b.Source = data.Consignee.ITN;
            this.eConsigneeKato.SetBinding(TextEdit.EditValueProperty, b);
            b = new Binding("RNN"); b.Source = data.Consignee.ITN;
            this.eConsigneeRNN.SetBinding(TextEdit.EditValueProperty, b);
            b = new Binding("Reserv"); b.Source = data.Consignee.ITN;
            this.eConsigneeReserve.SetBinding(TextEdit.EditValueProperty, b);
            b = new Binding("IndexCountry"); b.Source = data.Consignee;
            this.country_Consignee.SetBinding(ComboBox.SelectedIndexProperty, b);

            b = new Binding("OGRN") { Source = data.Consignee };
            this.eConsigneeOGRN.SetBinding(TextEdit.EditValueProperty, b);

            b = new Binding("ITN.RuIIN") { Source = data.Consignee };
            this.eConsigneeINN.SetBinding(TextEdit.EditValueProperty, b);

            b = new Binding("ITN.KPP") { Source = data.Consignee };
            this.eConsigneeKPP.SetBinding(TextEdit.EditValueProperty, b);

            b = new Binding("ITN.BIN") { Source = data.Consignee };
            this.eConsigneeUNP.SetBinding(TextEdit.EditValueProperty, b);

            b = new Binding("RBIdentificationNumber") { Source = data.Consignee };
            this.eConsigneeINN_bl.SetBinding(TextEdit.EditValueProperty, b);

            b = new Binding("PostalCode"); b.Source = data.Consignee.Address;
            this.eConsigneePostalCode.SetBinding(TextEdit.EditValueProperty, b);
            b = new Binding("Code"); b.Source = data.Consignee.Address.Country;
            this.eConsigneeCountryCode.SetBinding(TextEdit.EditValueProperty, b);
            b = new Binding("Name"); b.Source = data.Consignee.Address.Country;
            this.eConsigneeCountryName.SetBinding(TextEdit.EditValueProperty, b);
            b = new Binding("Region"); b.Source = data.Consignee.Address;
            this.eConsigneeObl.SetBinding(TextEdit.EditValueProperty, b); 
            b = new Binding("City"); b.Source = data.Consignee.Address;
            this.eConsigneeNPunkt.SetBinding(TextEdit.EditValueProperty, b);
            b = new Binding("StreetHouse"); b.Source = data.Consignee.Address;
            this.eConsigneeStreetHouse.SetBinding(TextEdit.EditValueProperty, b);
            

            this.EContactsConsignee.SetBinding(DataContextProperty, new Binding("Contacts") { Source = data.Consignee.Address, Mode = BindingMode.TwoWay });

            b = new Binding("IdentityCardType"); b.Source = data.Consignee.IdentityCard;
            this.eConsigneeDocCode.SetBinding(TextEdit.EditValueProperty, b);
            b = new Binding("IdentityCardName"); b.Source = data.Consignee.IdentityCard;
            this.eConsigneeDocName.SetBinding(TextEdit.EditValueProperty, b);
            b = new Binding("IdentityCardNumber"); b.Source = data.Consignee.IdentityCard;
            this.eConsigneeDocNumber.SetBinding(TextEdit.EditValueProperty, b);
            b = new Binding("IdentityCardSeries"); b.Source = data.Consignee.IdentityCard;
            this.eConsigneeDocSeries.SetBinding(TextEdit.EditValueProperty, b);
            b = new Binding("OrganizationName"); b.Source = data.Consignee.IdentityCard;
            this.eConsigneeDocOrg.SetBinding(TextEdit.EditValueProperty, b);
            b = new Binding("IdentityCardDate"); b.Source = data.Consignee.IdentityCard;
            this.eConsigneeDocDate.SetBinding(DateEditor.EditValueProperty, b);
            b = new Binding("IDNumberFizL"); b.Source = data.Consignee.IdentityCard;
            this.eConsigneeDocIdFiz.SetBinding(TextEdit.EditValueProperty, b);


            // Destination post, customs and place fields bind to data.Destination;
            // linkPrecedingDocumentCustomsCode_Click fills this same object from its lookup.
            b = new Binding("DeliveryCustomsPostCode"); b.Source = data.Destination;
            this.eDeliveryCustomsPostCode.SetBinding(TextEdit.EditValueProperty, b);
            b = new Binding("DestinationCustomsCode"); b.Source = data.Destination;
            this.eDestinationCustomsCode.SetBinding(TextEdit.EditValueProperty, b);

            b = new Binding("DestinationPlaceName"); b.Source = data.Destination;
            this.eDestinationPlaceName.SetBinding(TextEdit.EditValueProperty, b);

            b = new Binding("PostalCode"); b.Source = data.Destination.Address;
            this.eDestinationPostalCode.SetBinding(TextEdit.EditValueProperty, b);
            b = new Binding("Code"); b.Source = data.Destination.Address.Country;
            this.eDestinationCountryCode.SetBinding(TextEdit.EditValueProperty, b);
            b = new Binding("Name"); b.Source = data.Destination.Address.Country;
            this.eDestinationCountryName.SetBinding(TextEdit.EditValueProperty, b);
            b = new Binding("Region"); b.Source = data.Destination.Address;
            this.eDestinationObl.SetBinding(TextEdit.EditValueProperty, b);
            b = new Binding("City"); b.Source = data.Destination.Address;
            this.eDestinationNPunkt.SetBinding(TextEdit.EditValueProperty, b);
            b = new Binding("StreetHouse"); b.Source = data.Destination.Address;
            this.eDestinationStreetHouse.SetBinding(TextEdit.EditValueProperty, b);

            // The identity-mark grid uses the shipment's list directly, so the add and delete
            // handlers change what it shows in place.
            gridIdentityMark.ItemsSource = data.IdentityMark;
            // Called last because it reads the shipment through ShipmentIndex, which the setter
            // has already stored.
            UpdateGoodyCount();
        }

        /// <summary>
        /// Indexes the document's shipment list with no bounds check; the handlers reach the
        /// current shipment either through here or through DataSource.ShipmentInfo[ShipmentIndex].
        /// </summary>
        private ShipmentInfo GetShipment(int index)
        {
            return DataSource.ShipmentInfo[index];
        }





        #region Обработчики
        /// <summary>
        /// Removes blank rows from the shipment before appending a new identity mark, so repeated
        /// clicks do not pile up empty rows; the new mark is then focused in the grid.
        /// </summary>
        private void bAddIdentityMark_Click(object sender, RoutedEventArgs e)
        {
            ShipmentInfo shipment = GetShipment(ShipmentIndex);
            shipment.RemoveBlankRows();
            IdentityMarkInfo mark = new IdentityMarkInfo(DataSource.MainObject);
            
            shipment.IdentityMark.Add(mark);
       
            
            viewIdentityMark.FocusedRow = mark;

        }

        /// <summary>
        /// Removes the focused identity mark and, if any remain, focuses the first one rather than
        /// a neighbour of the removed row.
        /// </summary>
        private void bDeleteIdentityMark_Click(object sender, RoutedEventArgs e)
        {
            ShipmentInfo shipment = GetShipment(ShipmentIndex);
            IdentityMarkInfo mark = gridIdentityMark.GetFocusedRow() as IdentityMarkInfo;
            shipment.IdentityMark.Remove(mark);
            if (shipment.IdentityMark.Count > 0)
            {
                viewIdentityMark.FocusedRow = shipment.IdentityMark[0];
            }
        }

        /// <summary>
        /// After a Yes answer, clears all marks and adds one new blank mark, so the grid is left
        /// with a single empty row to type into instead of none. Nothing is asked or changed when
        /// the list is already empty.
        /// </summary>
        private void bDeleteAllIdentityMark_Click(object sender, RoutedEventArgs e)
        {
            ShipmentInfo shipment = GetShipment(ShipmentIndex);
            if (shipment.IdentityMark.Count > 0)
            {
                MessageBoxResult m = MessageBox.Show("Вы действительно хотите удалить все записи?",
                "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (m == MessageBoxResult.Yes)
                {
                    shipment.IdentityMark.Clear();
                    IdentityMarkInfo mark = new IdentityMarkInfo(DataSource.MainObject);
                    shipment.IdentityMark.Add(mark);
                    viewIdentityMark.FocusedRow = shipment.IdentityMark[0];
                }
            }
        }

        /// <summary>
        /// Appends a new shipment built for this document and selects it; IndexOf finds its
        /// position, which for an append is Count-1. Selecting it links its goods 0, so the new
        /// shipment must come with at least one goods item. Focus then moves to the container
        /// indicator and the count is refreshed.
        /// </summary>
        private void bAddShipment_Click(object sender, RoutedEventArgs e)
        {
            ShipmentInfo shipment = new ShipmentInfo(this.DataSource);
            this.DataSource.ShipmentInfo.Add(shipment);
            this.ShipmentIndex = this.DataSource.ShipmentInfo.IndexOf(shipment);
            eContainerIndicator.Focus();
            UpdateShipmentCount();
        }

        private void bDeleteShipment_Click(object sender, RoutedEventArgs e)
        {
            // At least one shipment is always kept: with a single shipment the click does nothing
            // and no question is asked.
            if (this.DataSource.ShipmentInfo.Count == 1)
            {
                return;
            }

            MessageBoxResult r = MessageBox.Show("Вы действительно хотите удалить сведения о товарной партии?",
                "Внимание!", MessageBoxButton.OKCancel, MessageBoxImage.Question);

            if (r == MessageBoxResult.OK)
            {
                // After removal the index steps back one. With 3 shipments, deleting index 2
                // selects index 1, the new last one; deleting index 0 gives -1, which the setter
                // clamps to 0, showing the shipment that was second.
                this.DataSource.ShipmentInfo.RemoveAt(this.ShipmentIndex);
                this.ShipmentIndex--;
                UpdateShipmentCount();
            }
        }


        /// <summary>
        /// Moves forward only while a later shipment exists, since the setter has no upper clamp.
        /// </summary>
        private void bNextShipment_Click(object sender, RoutedEventArgs e)
        {
            if (this.ShipmentIndex < this.DataSource.ShipmentInfo.Count - 1)
                this.ShipmentIndex++;
        }

        /// <summary>
        /// Moves back only from index 1 or above.
        /// </summary>
        private void bPriorShipment_Click(object sender, RoutedEventArgs e)
        {
            if (this.ShipmentIndex > 0)
                this.ShipmentIndex--;
        }


        /// <summary>
        /// Adds a place row to the current goods: the new item is created first but is not in the
        /// list yet, so RemoveBlankRows cannot drop it; after the append it is focused and the
        /// packing-code editor takes focus.
        /// </summary>
        private void bAddPlaceInfo_Click(object sender, RoutedEventArgs e)
        {
            PackingInfoTypeItem item = new PackingInfoTypeItem(DataSource.MainObject);
            MDPGoods goods = GetGoody(this.GoodyIndex);
            goods.PlacesInfo.RemoveBlankRows();
            goods.PlacesInfo.List.Add(item);
            viewPlacesInfo.FocusedRow = item;
            ePackingCode.Focus();
        }

        /// <summary>
        /// Removes the focused place row if there is one and refocuses the first remaining row.
        /// </summary>
        private void bDeletePlaceInfo_Click(object sender, RoutedEventArgs e)
        {
            PackingInfoTypeItem item = gridPlacesInfo.GetFocusedRow() as PackingInfoTypeItem;
            if (item != null)
            {
                MDPGoods goods = GetGoody(this.GoodyIndex);
                goods.PlacesInfo.List.Remove(item);
                if (goods.PlacesInfo.List.Count > 0)
                {
                    viewPlacesInfo.FocusedRow = goods.PlacesInfo.List[0];
                }
            }
        }

        /// <summary>
        /// Same confirm, clear and add-one-blank-row sequence as for identity marks, applied to the
        /// place rows of the current goods.
        /// </summary>
        private void bDeleteAllPlaceInfo_Click(object sender, RoutedEventArgs e)
        {
            MDPGoods goods = GetGoody(this.GoodyIndex);
            if (goods.PlacesInfo.List.Count > 0)
            {
                MessageBoxResult m = MessageBox.Show("Вы действительно хотите удалить все записи?",
                "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (m == MessageBoxResult.Yes)
                {
                    goods.PlacesInfo.List.Clear();
                    PackingInfoTypeItem item = new PackingInfoTypeItem(DataSource.MainObject);
                    goods.PlacesInfo.List.Add(item);
                    viewPlacesInfo.FocusedRow = goods.PlacesInfo.List[0];
                }
            }
        }
        /// <summary>
        /// Packing rows mirror the place rows, using their own grid, view and the editors whose
        /// names end in 2.
        /// </summary>
        private void bAddPackingInfo_Click(object sender, RoutedEventArgs e)
        {
            MDPGoods goods = GetGoody(this.GoodyIndex);
            goods.PackingInfo.RemoveBlankRows();
            PackingInfoTypeItem item = new PackingInfoTypeItem(DataSource.MainObject);
            goods.PackingInfo.List.Add(item);
            viewPackingInfo.FocusedRow = item;
            ePackingCode2.Focus();
        }

        /// <summary>
        /// Removes the focused packing row, if any, and refocuses the first remaining one.
        /// </summary>
        private void bDeletePackingInfo_Click(object sender, RoutedEventArgs e)
        {
            PackingInfoTypeItem item = gridPackingInfo.GetFocusedRow() as PackingInfoTypeItem;
            if (item != null)
            {
                MDPGoods goods = GetGoody(this.GoodyIndex);
                goods.PackingInfo.List.Remove(item);
                if (goods.PackingInfo.List.Count > 0)
                {
                    viewPackingInfo.FocusedRow = goods.PackingInfo.List[0];
                }
            }
        }

        /// <summary>
        /// Confirmed clear of the packing rows, leaving one new blank row focused.
        /// </summary>
        private void bDeleteAllPackingInfo_Click(object sender, RoutedEventArgs e)
        {
            MDPGoods goods = GetGoody(this.GoodyIndex);
            if (goods.PackingInfo.List.Count > 0)
            {
                MessageBoxResult m = MessageBox.Show("Вы действительно хотите удалить все записи?",
                "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (m == MessageBoxResult.Yes)
                {
                    goods.PackingInfo.List.Clear();
                    PackingInfoTypeItem item = new PackingInfoTypeItem(DataSource.MainObject);
                    goods.PackingInfo.List.Add(item);
                    viewPackingInfo.FocusedRow = goods.PackingInfo.List[0];
                }
            }
        }

     

     

        

        /// <summary>
        /// Appends a new goods item to the current shipment and selects it through GoodyIndex,
        /// which relinks all goods editors; focus then moves to the code editor and the count is
        /// refreshed.
        /// </summary>
        private void bAddGody_Click(object sender, RoutedEventArgs e)
        {
            ShipmentInfo shipment = GetShipment(ShipmentIndex);
            MDPGoods goody = new MDPGoods(this.DataSource);
            shipment.Goods.Add(goody);
            this.GoodyIndex = shipment.Goods.IndexOf(goody);
            this.eGoodsTNVEDCode.Focus();
            UpdateGoodyCount();
        }

        private void bDeleteGoody_Click(object sender, RoutedEventArgs e)
        {
            ShipmentInfo shipment = GetShipment(ShipmentIndex);
            // One goods item per shipment is always kept; with a single item the click does
            // nothing.
            if (shipment.Goods.Count == 1)
            {
                return;
            }

            MessageBoxResult r = MessageBox.Show("Вы действительно хотите удалить текущий товар?",
                "Внимание!", MessageBoxButton.OKCancel, MessageBoxImage.Question);

            if (r == MessageBoxResult.OK)
            {
                // Removes the current goods and steps back one; removing item 0 yields -1, clamped
                // to 0, so the former second item is shown.
                shipment.Goods.RemoveAt(this.GoodyIndex);
                this.GoodyIndex--;
                UpdateGoodyCount();
            }
        }

        /// <summary>
        /// Steps forward only while a later goods item exists in the current shipment.
        /// </summary>
        private void eNextGoody_Click(object sender, RoutedEventArgs e)
        {
            ShipmentInfo shipment = GetShipment(ShipmentIndex);
            if (this.GoodyIndex < shipment.Goods.Count - 1)
                this.GoodyIndex++;

        }

        /// <summary>
        /// Steps back only from goods index 1 or above.
        /// </summary>
        private void ePriorGoody_Click(object sender, RoutedEventArgs e)
        {
            ShipmentInfo shipment = GetShipment(ShipmentIndex);
            if (this.GoodyIndex > 0)
                this.GoodyIndex--;
        }

        /// <summary>
        /// Both consignor radio handlers set IsOrganization from the organization button, not from
        /// the sender, so the result is correct whichever of the two buttons raised Checked.
        /// </summary>
        private void rbConsignorOrganization_Checked(object sender, RoutedEventArgs e)
        {
            ShipmentInfo data = GetShipment(ShipmentIndex);
            data.Consignor.IsOrganization = (rbConsignorOrganization.IsChecked == true) ? true : false;
        }

        private void rbConsignorFiz_Checked(object sender, RoutedEventArgs e)
        {
            ShipmentInfo data = GetShipment(ShipmentIndex);
            data.Consignor.IsOrganization = (rbConsignorOrganization.IsChecked == true) ? true : false;
        }

        /// <summary>
        /// Consignee counterpart of the consignor radio handlers, reading the consignee
        /// organization button in both cases.
        /// </summary>
        private void rbConsigneeOrganization_Checked(object sender, RoutedEventArgs e)
        {
            ShipmentInfo data = GetShipment(ShipmentIndex);
            data.Consignee.IsOrganization = (rbConsigneeOrganization.IsChecked == true) ? true : false;
        }

        private void rbConsigneeFiz_Checked(object sender, RoutedEventArgs e)
        {
            ShipmentInfo data = GetShipment(ShipmentIndex);
            data.Consignee.IsOrganization = (rbConsigneeOrganization.IsChecked == true) ? true : false;
        }

        /// <summary>
        /// Opens the lookup returned by GetDictionary(20) on the whole consignor object; the RNN
        /// link below opens the same lookup.
        /// </summary>
        private void linkConsignorBIN_Click(object sender, RoutedEventArgs e)
        {
            ShipmentInfo data = GetShipment(ShipmentIndex);
            BrokerDataClasses.AppData.Dictionarys.GetDictionary(20).Exec(data.Consignor);
        }

        /// <summary>
        /// Category and KATO lookups are fetched for the document date from
        /// GTDService.GetDocumentDate and applied to the consignor's ITN object.
        /// </summary>
        private void linkConsignorCategory_Click(object sender, RoutedEventArgs e)
        {
            ShipmentInfo data = GetShipment(ShipmentIndex);
            DateTime dd = Service.GTDService.GetDocumentDate(DataSource);
            BrokerDataClasses.AppData.Dictionarys.GetDictionary(28, dd).Exec(data.Consignor.ITN, null);
        }

     

        private void linkConsignorKATO_Click(object sender, RoutedEventArgs e)
        {
            ShipmentInfo data = GetShipment(ShipmentIndex);
            DateTime dd = Service.GTDService.GetDocumentDate(DataSource);
            BrokerDataClasses.AppData.Dictionarys.GetDictionary(29, dd).Exec(data.Consignor.ITN, null);
        }

        private void linkConsignorRNN_Click(object sender, RoutedEventArgs e)
        {
            ShipmentInfo data = GetShipment(ShipmentIndex);
            BrokerDataClasses.AppData.Dictionarys.GetDictionary(20).Exec(data.Consignor);
        }

        /// <summary>
        /// Country lookup for the document date, applied to the country of the consignor address;
        /// OpenGraf also sends the country-name editor here.
        /// </summary>
        private void linkConsignorCountryCode_Click(object sender, RoutedEventArgs e)
        {
            ShipmentInfo data = GetShipment(ShipmentIndex);
            DateTime dd = Service.GTDService.GetDocumentDate(DataSource);
            BrokerDataClasses.AppData.Dictionarys.GetDictionary(1, dd).Exec(data.Consignor.Address.Country, null); //LogisticsInfo_CatalogCountry
        }

        /// <summary>
        /// Identity-card lookup applied to the consignor's IdentityCard object.
        /// </summary>
        private void linkConsignorOrgName_Click(object sender, RoutedEventArgs e)
        {
            ShipmentInfo data = GetShipment(ShipmentIndex);
            BrokerDataClasses.AppData.Dictionarys.GetDictionary(24).Exec(data.Consignor.IdentityCard); //LogisticsInfo_CatalogFizUrInfo(IdentityCard)
        }

        /// <summary>
        /// Document-code lookup applied to the consignor's IdentityCard object.
        /// </summary>
        private void linkConsignorDocumentCode_Click(object sender, RoutedEventArgs e)
        {
            ShipmentInfo data = GetShipment(ShipmentIndex);
            BrokerDataClasses.AppData.Dictionarys.GetDictionary(23).Exec(data.Consignor.IdentityCard); //LogisticsInfo_CatalogIdentityDoc(IdentityCard)
        }

        /// <summary>
        /// The consignee link handlers mirror the consignor ones with the same dictionary keys,
        /// applied to data.Consignee and its parts.
        /// </summary>
        private void linkConsigneeBIN_Click(object sender, RoutedEventArgs e)
        {
            ShipmentInfo data = GetShipment(ShipmentIndex);
            BrokerDataClasses.AppData.Dictionarys.GetDictionary(20).Exec(data.Consignee);
        }

        private void linkConsigneeKATO_Click(object sender, RoutedEventArgs e)
        {
            ShipmentInfo data = GetShipment(ShipmentIndex);
            DateTime dd = Service.GTDService.GetDocumentDate(DataSource);
            BrokerDataClasses.AppData.Dictionarys.GetDictionary(29, dd).Exec(data.Consignee.ITN, null);
        }

        private void linkConsigneeCategory_Click(object sender, RoutedEventArgs e)
        {
            ShipmentInfo data = GetShipment(ShipmentIndex);
            DateTime dd = Service.GTDService.GetDocumentDate(DataSource);
            BrokerDataClasses.AppData.Dictionarys.GetDictionary(28, dd).Exec(data.Consignee.ITN, null);
        }

        private void linkConsigneeRNN_Click(object sender, RoutedEventArgs e)
        {
            ShipmentInfo data = GetShipment(ShipmentIndex);
            BrokerDataClasses.AppData.Dictionarys.GetDictionary(20).Exec(data.Consignee);
        }

   

        private void linkConsigneeCountryCode_Click(object sender, RoutedEventArgs e)
        {
            ShipmentInfo data = GetShipment(ShipmentIndex);
            DateTime dd = Service.GTDService.GetDocumentDate(DataSource);
            BrokerDataClasses.AppData.Dictionarys.GetDictionary(1, dd).Exec(data.Consignee.Address.Country, null); //LogisticsInfo_CatalogCountry
        }

        private void linkConsigneeDocumentCode_Click(object sender, RoutedEventArgs e)
        {
            ShipmentInfo data = GetShipment(ShipmentIndex);
            BrokerDataClasses.AppData.Dictionarys.GetDictionary(23).Exec(data.Consignee.IdentityCard); //LogisticsInfo_CatalogIdentityDoc(IdentityCard)
        }

        private void linkConsigneeOrgName_Click(object sender, RoutedEventArgs e)
        {
            ShipmentInfo data = GetShipment(ShipmentIndex);
            BrokerDataClasses.AppData.Dictionarys.GetDictionary(24).Exec(data.Consignee.IdentityCard); //LogisticsInfo_CatalogFizUrInfo(IdentityCard)
        }

        /// <summary>
        /// Despite its name this applies the lookup to data.Destination, not to a preceding
        /// document; OpenGraf sends the destination customs-code editor here.
        /// </summary>
        private void linkPrecedingDocumentCustomsCode_Click(object sender, RoutedEventArgs e)
        {
            ShipmentInfo data = GetShipment(ShipmentIndex);
             DateTime dd = Service.GTDService.GetDocumentDate(DataSource);
            BrokerDataClasses.AppData.Dictionarys.GetDictionary(14, 570, dd).Exec(data.Destination); //DestinationInfo_CatalogPostDST
        }

        /// <summary>
        /// Country lookup applied to the destination address's country; the destination country
        /// code and name editors both route here.
        /// </summary>
        private void linkDestinationCountryCode_Click(object sender, RoutedEventArgs e)
        {
            ShipmentInfo data = GetShipment(ShipmentIndex);
            DateTime dd = Service.GTDService.GetDocumentDate(DataSource);
            BrokerDataClasses.AppData.Dictionarys.GetDictionary(1, dd).Exec(data.Destination.Address.Country, null); //LogisticsInfo_CatalogCountry
        }

        /// <summary>
        /// Acts on the row focused in the places grid and does nothing when no row is focused;
        /// linkPackingCode2_Click does the same for the packing grid.
        /// </summary>
        private void linkPackingCode_Click(object sender, RoutedEventArgs e)
        {
            PackingInfoTypeItem data = gridPlacesInfo.GetFocusedRow() as PackingInfoTypeItem;
            if (data != null)
            {
             DateTime dd = Service.GTDService.GetDocumentDate(DataSource);
                BrokerDataClasses.AppData.Dictionarys.GetDictionary(5, dd).Exec(data);
            }
        }
        private void linkPackingCode2_Click(object sender, RoutedEventArgs e)
        {
            PackingInfoTypeItem data = gridPackingInfo.GetFocusedRow() as PackingInfoTypeItem;
            if (data != null)
            {
             DateTime dd = Service.GTDService.GetDocumentDate(DataSource);
                BrokerDataClasses.AppData.Dictionarys.GetDictionary(5, dd).Exec(data);
            }
        }

        /// <summary>
        /// Unit lookup for the document date applied to the current goods' EdIzm object, which
        /// DoLinkGoody bound to the unit-code editor.
        /// </summary>
        private void linkSupplementaryMeasureUnitCode_Click(object sender, RoutedEventArgs e)
        {
            MDPGoods data = GetGoody(GoodyIndex);
             DateTime dd = Service.GTDService.GetDocumentDate(DataSource);
            BrokerDataClasses.AppData.Dictionarys.GetDictionary(2, dd).Exec(data.EdIzm);
        }

        /// <summary>
        /// Currency lookup for the document date applied to the current goods' Currency object.
        /// </summary>
        private void linkInvoicedCostCurrencyCode_Click(object sender, RoutedEventArgs e)
        {
            MDPGoods data = GetGoody(GoodyIndex);
             DateTime dd = Service.GTDService.GetDocumentDate(DataSource);
            BrokerDataClasses.AppData.Dictionarys.GetDictionary(12, dd).Exec(data.Currency);
        }

        #endregion

        #region handlers
        /// <summary>
        /// Shared KeyUp handler for editors: Enter moves focus to the next element in tab order
        /// from the element that raised the key and marks the event handled; F2 asks OpenGraf for
        /// the lookup tied to the sending editor.
        /// </summary>
        private void ClassKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                ((UIElement)e.OriginalSource).MoveFocus(
new TraversalRequest(FocusNavigationDirection.Next)); e.Handled = true;
            }
            else if (e.Key == Key.F2)
            {
                OpenGraf(sender);
            }

        }


        /// <summary>
        /// Maps an editor to its lookup handler by reference comparison with sender; editors not
        /// listed do nothing. The handlers are called with null sender and event arguments, which
        /// works because none of them reads either one. Code and name editors for the same country
        /// go to the same handler.
        /// </summary>
        private void OpenGraf(object sender)
        {
            if (sender == eConsignorBIN)
            {
                this.linkConsignorBIN_Click(null, null);
            }
            else if (sender == eConsignorCategory)
            {
                this.linkConsignorCategory_Click(null, null);
            }
            else if (sender == eConsignorKato)
            {
                this.linkConsignorKATO_Click(null, null);
            }
            else if (sender == eConsignorRNN)
            {
                this.linkConsignorRNN_Click(null, null);
            }
            else if (sender == eConsignorCountryCode)
            {
                this.linkConsignorCountryCode_Click(null, null);
            }
            else if (sender == eConsignorCountryName)
            {
                this.linkConsignorCountryCode_Click(null, null);
            }
            else if (sender == eConsignorDocCode)
            {
                this.linkConsignorDocumentCode_Click(null, null);
            }
            else if (sender == eConsignorDocOrg)
            {
                this.linkConsignorOrgName_Click(null, null);
            }
            else if (sender == eConsigneeBIN)
            {
                this.linkConsigneeBIN_Click(null, null);
            }
            else if (sender == eConsigneeCategory)
            {
                this.linkConsigneeCategory_Click(null, null);
            }
            else if (sender == eConsigneeKato)
            {
                this.linkConsigneeKATO_Click(null, null);
            }
            else if (sender == eConsigneeRNN)
            {
                this.linkConsigneeRNN_Click(null, null);
            }
            else if (sender == eConsigneeCountryCode)
            {
                this.linkConsigneeCountryCode_Click(null, null);
            }
            else if (sender == eConsigneeCountryName)
            {
                this.linkConsigneeCountryCode_Click(null, null);
            }
            else if (sender == eConsigneeDocCode)
            {
                this.linkConsigneeDocumentCode_Click(null, null);
            }
            else if (sender == eConsigneeDocOrg)
            {
                this.linkConsigneeOrgName_Click(null, null);
            }
            else if (sender == eDestinationCustomsCode)
            {
                this.linkPrecedingDocumentCustomsCode_Click(null, null);
            }
            else if (sender == eDestinationCountryCode)
            {
                this.linkDestinationCountryCode_Click(null, null);
            }
            else if (sender == eDestinationCountryName)
            {
                this.linkDestinationCountryCode_Click(null, null);
            }
            else if (sender == eInvoicedCostCurrencyCode)
            {
                this.linkInvoicedCostCurrencyCode_Click(null, null);
            }
            else if (sender == ePackingCode)
            {
                this.linkPackingCode_Click(null, null);
            }
            else if (sender == ePackingCode2)
            {
                this.linkPackingCode2_Click(null, null);
            }
            else if (sender == eGoodsTNVEDCode)
            {
                this.linkGoodsTNVEDCode_Click(null, null);
            }
            else if (sender == eSupplementaryMeasureUnitCode)
            {
                this.linkSupplementaryMeasureUnitCode_Click(null, null);
            }

        }

        /// <summary>
        /// Puts the cursor in the container indicator once the control is loaded.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.eContainerIndicator.Focus();
        }

        /// <summary>
        /// Fills the unbound NumRow column with a 1-based row number: the grid's row handle for the
        /// list index plus one, so the number follows the order shown in the grid. A row with
        /// handle 0 is numbered 1.
        /// </summary>
        private void gridIdentityMark_CustomUnboundColumnData(object sender, DevExpress.Xpf.Grid.GridColumnDataEventArgs e)
        {
            if (e.Column.FieldName == "NumRow" && e.IsGetData)
                e.Value = this.gridIdentityMark.GetRowHandleByListIndex(e.ListSourceRowIndex) + 1;
        }

        /// <summary>
        /// Same row numbering for the places grid.
        /// </summary>
        private void gridPlacesInfo_CustomUnboundColumnData(object sender, DevExpress.Xpf.Grid.GridColumnDataEventArgs e)
        {
            if (e.Column.FieldName == "NumRow" && e.IsGetData)
                e.Value = this.gridPlacesInfo.GetRowHandleByListIndex(e.ListSourceRowIndex) + 1;
        }

        /// <summary>
        /// Same row numbering for the packing grid.
        /// </summary>
        private void gridPackingInfo_CustomUnboundColumnData(object sender, DevExpress.Xpf.Grid.GridColumnDataEventArgs e)
        {
            if (e.Column.FieldName == "NumRow" && e.IsGetData)
                e.Value = this.gridPackingInfo.GetRowHandleByListIndex(e.ListSourceRowIndex) + 1;
        }

        #endregion

        /// <summary>
        /// Rebinds the four place-detail editors to whichever row is now focused in the places
        /// grid, so the editors next to the grid always edit that row.
        /// </summary>
        private void viewPlacesInfo_FocusedRowChanged(object sender, DevExpress.Xpf.Grid.FocusedRowChangedEventArgs e)
        {
            object data = viewPlacesInfo.FocusedRow;

            Binding b = new Binding("PackingCode"); b.Source = data;
            this.ePackingCode.SetBinding(TextEdit.EditValueProperty, b);

            b = new Binding("PackingQuantity"); b.Source = data;
            this.ePackingQuantity.SetBinding(NumericEdit.EditValueProperty, b);

            b = new Binding("PackagePartQuantity"); b.Source = data;
            this.ePackagePartQuantity.SetBinding(NumericEdit.EditValueProperty, b);


            b = new Binding("PackingDescription"); b.Source = data;
            this.ePackingDesription.SetBinding(TextEdit.EditValueProperty, b);
        }
        /// <summary>
        /// Same rebinding of the detail editors whose names end in 2 for the packing grid.
        /// </summary>
        private void viewPackingInfo_FocusedRowChanged(object sender, DevExpress.Xpf.Grid.FocusedRowChangedEventArgs e)
        {
            object data = viewPackingInfo.FocusedRow;

            Binding b = new Binding("PackingCode"); b.Source = data;
            this.ePackingCode2.SetBinding(TextEdit.EditValueProperty, b);

            b = new Binding("PackingQuantity"); b.Source = data;
            this.ePackingQuantity2.SetBinding(NumericEdit.EditValueProperty, b);

            b = new Binding("PackagePartQuantity"); b.Source = data;
            this.ePackagePartQuantity2.SetBinding(NumericEdit.EditValueProperty, b);


            b = new Binding("PackingDescription"); b.Source = data;
            this.ePackingDesription2.SetBinding(TextEdit.EditValueProperty, b);
        }

        /// <summary>
        /// Opens the code tree dialog for the document date: the window is created first so it can
        /// be configured, with MinLength 2 and the code currently typed in the editor as the one to
        /// preselect, and ExecWindowed then runs it against the current goods.
        /// </summary>
        private void linkGoodsTNVEDCode_Click(object sender, RoutedEventArgs e)
        {
            MDPGoods data = GetGoody(GoodyIndex);
             DateTime dd = Service.GTDService.GetDocumentDate(DataSource);


            #region  // переопределение для отображения каталога торгового кода
            {
                BaseDictionary dc = BrokerDataClasses.AppData.Dictionarys.GetDictionary(7, dd);

                BaseDictWindow dd1 = dc.NewWindow();
                (dd1 as Broker.SprDlg.dlgTnvedTree).MinLength = 2;
                (dd1 as Broker.SprDlg.dlgTnvedTree).CodeToSelect = eGoodsTNVEDCode.Text;

                dc.ExecWindowed(data, dd1);
            }

            #endregion
        }


        /// <summary>
        /// Language lookup applied to the current goods.
        /// </summary>
        private void linkLang_Click(object sender, RoutedEventArgs e)
        {
            MDPGoods data = GetGoody(GoodyIndex);
            BrokerDataClasses.AppData.Dictionarys.GetDictionary(26).Exec(data);
        }

        /// <summary>
        /// Same language lookup applied to the consignor of the current shipment.
        /// </summary>
        private void linkLang1_Click(object sender, RoutedEventArgs e)
        {
            MDPGoods data = GetGoody(GoodyIndex);
            BrokerDataClasses.AppData.Dictionarys.GetDictionary(26).Exec(this.GetShipment(ShipmentIndex).Consignor);
        }

        /// <summary>
        /// Same language lookup applied to the consignee of the current shipment.
        /// </summary>
        private void linkLang2_Click(object sender, RoutedEventArgs e)
        {
            MDPGoods data = GetGoody(GoodyIndex);
            BrokerDataClasses.AppData.Dictionarys.GetDictionary(26).Exec(this.GetShipment(ShipmentIndex).Consignee);
        }

        /// <summary>
        /// GotFocus bubbles, so this runs whenever an element inside one of the three canvases
        /// takes focus. If the list behind that canvas is empty it adds one blank row and focuses
        /// it, giving the user a row to edit; Canvas_PreviewLostKeyboardFocus removes blank rows
        /// again when focus leaves.
        /// </summary>
        private void Canvas_GotFocus(object sender, RoutedEventArgs e)
        {
            if (sender == cnvIdentityMark)
            {
                if (this.DataSource.ShipmentInfo[ShipmentIndex].IdentityMark.Count == 0)
                {
                    this.DataSource.ShipmentInfo[ShipmentIndex].IdentityMark.Add(new IdentityMarkInfo(DataSource.MainObject));
                    this.viewIdentityMark.FocusedRow = this.DataSource.ShipmentInfo[ShipmentIndex].IdentityMark[0];
                }
            }
            else if (sender == GridCanvas)
            {
                // GridCanvas holds the place rows of the current goods.
                if (this.DataSource.ShipmentInfo[ShipmentIndex].Goods[GoodyIndex].PlacesInfo.List.Count == 0)
                {
                    this.DataSource.ShipmentInfo[ShipmentIndex].Goods[GoodyIndex].PlacesInfo.List.Add(new PackingInfoTypeItem(DataSource.MainObject));
                    this.viewPlacesInfo.FocusedRow = this.DataSource.ShipmentInfo[ShipmentIndex].Goods[GoodyIndex].PlacesInfo.List[0];
                }
            }
            else if (sender == cnvPacking)
            {
                if (this.DataSource.ShipmentInfo[ShipmentIndex].Goods[GoodyIndex].PackingInfo.List.Count == 0)
                {
                    this.DataSource.ShipmentInfo[ShipmentIndex].Goods[GoodyIndex].PackingInfo.List.Add(new PackingInfoTypeItem(DataSource.MainObject));
                    this.viewPackingInfo.FocusedRow = this.DataSource.ShipmentInfo[ShipmentIndex].Goods[GoodyIndex].PackingInfo.List[0];
                }
            }

        }

        /// <summary>
        /// Removes blank rows when keyboard focus leaves one of the three canvases. Focus moving to
        /// nothing (NewFocus null), or to an element that MDPMain2.IsChild reports inside the same
        /// canvas, returns early, so moving between cells keeps the blank row.
        /// </summary>
        private void Canvas_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (e.NewFocus == null)
            {
                return;
            }
            FrameworkElement fe = e.NewFocus as FrameworkElement;
            if (sender == cnvIdentityMark)
            {
                if (fe != null)
                {
                    if (MDPMain2.IsChild(cnvIdentityMark, fe))
                    {
                        return;
                    }
                }
                // For identity marks the removal goes through the shipment's own RemoveBlankRows.
                DataSource.ShipmentInfo[ShipmentIndex].RemoveBlankRows();
                
            }
            else if (sender == GridCanvas)
            {
                if (fe != null)
                {
                    if (MDPMain2.IsChild(GridCanvas, fe))
                    {
                        return;
                    }
                }
                DataSource.ShipmentInfo[ShipmentIndex].Goods[GoodyIndex].PlacesInfo.RemoveBlankRows();
            }
            else if (sender == cnvPacking)
            {
                if (fe != null)
                {
                    if (MDPMain2.IsChild(cnvPacking, fe))
                    {
                        return;
                    }
                }
                DataSource.ShipmentInfo[ShipmentIndex].Goods[GoodyIndex].PackingInfo.RemoveBlankRows();
            }
        }
        /// <summary>
        /// Resets the consignor identity-card code to 0 and its name to an empty string; the other
        /// identity-card fields are left as they are.
        /// </summary>
        private void bClearCodeDocConsignor_Click(object sender, RoutedEventArgs e)
        {
            DataSource.ShipmentInfo[ShipmentIndex].Consignor.IdentityCard.IdentityCardCode=0;
            DataSource.ShipmentInfo[ShipmentIndex].Consignor.IdentityCard.IdentityCardName = "";
        }

        /// <summary>
        /// Same reset for the consignee identity card.
        /// </summary>
        private void bClearCodeDocConsignee_Click(object sender, RoutedEventArgs e)
        {
            DataSource.ShipmentInfo[ShipmentIndex].Consignee.IdentityCard.IdentityCardCode = 0;
            DataSource.ShipmentInfo[ShipmentIndex].Consignee.IdentityCard.IdentityCardName = "";
        }

        /// <summary>
        /// Shows one identifier group per selected country index: 1 shows the ru group, 2 the bl
        /// group, and every other index, including 0 and -1 for no selection, shows the itn group
        /// together with the BIN field. Returns early while any of the three group boxes is still
        /// null.
        /// </summary>
        private void country_Consignor_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (groupBox_itn_consignor == null || groupBox_ru_consignor == null || groupBox_bl_consignor == null)
            {
                return;
            }
            switch (country_consignor.SelectedIndex)
            {
                case 1:
                    groupBox_itn_consignor.Visibility = Visibility.Collapsed;
                    groupBox_ru_consignor.Visibility = Visibility.Visible;
                    groupBox_bl_consignor.Visibility = Visibility.Collapsed;
                    BIN_consignor.Visibility = Visibility.Collapsed;
                    break;
                case 2:
                    groupBox_itn_consignor.Visibility = Visibility.Collapsed;
                    groupBox_ru_consignor.Visibility = Visibility.Collapsed;
                    groupBox_bl_consignor.Visibility = Visibility.Visible;
                    BIN_consignor.Visibility = Visibility.Collapsed;
                    break;
                default:
                    groupBox_itn_consignor.Visibility = Visibility.Visible;
                    groupBox_ru_consignor.Visibility = Visibility.Collapsed;
                    groupBox_bl_consignor.Visibility = Visibility.Collapsed;
                    BIN_consignor.Visibility = Visibility.Visible;
                    break;

            }
        }

        /// <summary>
        /// Consignee counterpart of the consignor country switch, with the same index mapping.
        /// </summary>
        private void country_Consignee_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (groupBox_itn_Consignee == null || groupBox_ru_Consignee == null || groupBox_bl_Consignee == null)
            {
                return;
            }
            switch (country_Consignee.SelectedIndex)
            {
                case 1:
                    groupBox_itn_Consignee.Visibility = Visibility.Collapsed;
                    groupBox_ru_Consignee.Visibility = Visibility.Visible;
                    groupBox_bl_Consignee.Visibility = Visibility.Collapsed;
                    BIN_Consignee.Visibility = Visibility.Collapsed;
                    break;
                case 2:
                    groupBox_itn_Consignee.Visibility = Visibility.Collapsed;
                    groupBox_ru_Consignee.Visibility = Visibility.Collapsed;
                    groupBox_bl_Consignee.Visibility = Visibility.Visible;
                    BIN_Consignee.Visibility = Visibility.Collapsed;
                    break;
                default:
                    groupBox_itn_Consignee.Visibility = Visibility.Visible;
                    groupBox_ru_Consignee.Visibility = Visibility.Collapsed;
                    groupBox_bl_Consignee.Visibility = Visibility.Collapsed;
                    BIN_Consignee.Visibility = Visibility.Visible;
                    break;

            }
        }

        /// <summary>
        /// Passes the focused preceding-document row as a plain object to the lookup from
        /// GetDictionary(33) for the document date; nothing happens without a focused row.
        /// tir_linkPrPresentedDocumentModeCode_Click uses the same key for the presented grid.
        /// </summary>
        private void tir_PrecedingDocumentModeCode_Click(object sender, RoutedEventArgs e)
        {
            if (gridPrecedingDocument.View.FocusedRow != null)
            {
                DateTime dd = Service.GTDService.GetDocumentDate(DataSource);
                BrokerDataClasses.AppData.Dictionarys.GetDictionary(33, dd).Exec(gridPrecedingDocument.View.FocusedRow);
            }
        }

        /// <summary>
        /// Unit lookup applied to the MeasureUnitQualifier of the focused preceding-document row,
        /// if any.
        /// </summary>
        private void tir_linkMeasureUnitQualifierCode_Click(object sender, RoutedEventArgs e)
        {
            PrecedingDocumentItem item = gridPrecedingDocument.GetFocusedRow() as PrecedingDocumentItem;
            if (item != null)
            {
                DateTime dd = Service.GTDService.GetDocumentDate(DataSource);
                BrokerDataClasses.AppData.Dictionarys.GetDictionary(2, dd).Exec(item.MeasureUnitQualifier);
            }
        }

        /// <summary>
        /// Works only when the goods has a preceding-documents collection; blank rows are dropped
        /// before a new row is appended, focused and its mode-code editor given focus. Uses the
        /// backing field fGoodyIndex, which equals GoodyIndex.
        /// </summary>
        private void tir_bAddPrecedingDocument_Click(object sender, RoutedEventArgs e)
        {
            MDPGoods goods = GetGoody(this.fGoodyIndex);
            if (goods.PrecedingDocuments != null)
            {
                goods.PrecedingDocuments.RemoveBlankRows();
                PrecedingDocumentItem item = new PrecedingDocumentItem(DataSource.MainObject);
                goods.PrecedingDocuments.List.Add(item);
                viewPrecedingDocument.FocusedRow = item;
                ePrecedingDocumentModeCode.Focus();
            }
        }

        /// <summary>
        /// Removes the focused preceding-document row, if any, without moving focus to another row.
        /// </summary>
        private void tir_bDeletePrecedingDocument_Click(object sender, RoutedEventArgs e)
        {
            MDPGoods goods = GetGoody(this.fGoodyIndex);
            if (goods.PrecedingDocuments != null)
            {
                PrecedingDocumentItem item = gridPrecedingDocument.GetFocusedRow() as PrecedingDocumentItem;
                if (item != null)
                {
                    goods.PrecedingDocuments.List.Remove(item);
                }
            }
        }

        /// <summary>
        /// After a Yes answer clears the preceding documents and leaves one new blank row focused;
        /// skipped when the collection is missing or empty.
        /// </summary>
        private void tir_bDeleteAllPrecedingDocument_Click(object sender, RoutedEventArgs e)
        {
            MDPGoods goods = GetGoody(this.fGoodyIndex);
            if (goods.PrecedingDocuments != null && goods.PrecedingDocuments.List.Count > 0)
            {
                MessageBoxResult m = MessageBox.Show("Вы действительно хотите удалить все записи?",
                "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (m == MessageBoxResult.Yes)
                {
                    goods.PrecedingDocuments.List.Clear();
                    PrecedingDocumentItem item = new PrecedingDocumentItem(goods.MainObject);
                    goods.PrecedingDocuments.List.Add(item);
                    viewPrecedingDocument.FocusedRow = goods.PrecedingDocuments.List[0];
                }
            }
        }

        /// <summary>
        /// Same 1-based row numbering for the preceding-documents grid.
        /// </summary>
        private void tir_gridPrecedingDocument_CustomUnboundColumnData(object sender, DevExpress.Xpf.Grid.GridColumnDataEventArgs e)
        {
            if (e.Column.FieldName == "NumRow" && e.IsGetData)
                e.Value = this.gridPrecedingDocument.GetRowHandleByListIndex(e.ListSourceRowIndex) + 1;
        }

        /// <summary>
        /// Country lookup applied to the focused preceding-document row.
        /// </summary>
        private void tir_linkCustomsContryCode_Click(object sender, RoutedEventArgs e)
        {
            if (gridPrecedingDocument.View.FocusedRow != null)
            {
                DateTime dd = Service.GTDService.GetDocumentDate(DataSource);
                BrokerDataClasses.AppData.Dictionarys.GetDictionary(1, dd).Exec(gridPrecedingDocument.View.FocusedRow);
            }
        }

        /// <summary>
        /// Mode-code lookup applied to the focused presented-document row, if any.
        /// </summary>
        private void tir_linkPrPresentedDocumentModeCode_Click(object sender, RoutedEventArgs e)
        {
            PresentedDocumentsItem item = gridPresentedDocument.GetFocusedRow() as PresentedDocumentsItem;
            if (item != null)
            {
                DateTime dd = Service.GTDService.GetDocumentDate(DataSource);
                BrokerDataClasses.AppData.Dictionarys.GetDictionary(33, dd).Exec(item);
            }
        }

        /// <summary>
        /// Country lookup applied to the focused presented-document row, if any.
        /// </summary>
        private void tir_linkPrCountryCode_Click(object sender, RoutedEventArgs e)
        {
            PresentedDocumentsItem item = gridPresentedDocument.GetFocusedRow() as PresentedDocumentsItem;
            if (item != null)
            {
                DateTime dd = Service.GTDService.GetDocumentDate(DataSource);
                BrokerDataClasses.AppData.Dictionarys.GetDictionary(1, dd).Exec(item);
            }
        }

        /// <summary>
        /// Adds a presented-document row after dropping blank rows and focuses it; does nothing
        /// when the goods has no presented-documents collection.
        /// </summary>
        private void tir_bAddPresentedDocument_Click(object sender, RoutedEventArgs e)
        {
            MDPGoods goods = GetGoody(this.fGoodyIndex);
            if (goods.PresenredDocuments != null)
            {
                goods.PresenredDocuments.RemoveBlankRows();
                PresentedDocumentsItem item = new PresentedDocumentsItem(goods.MainObject);
                goods.PresenredDocuments.List.Add(item);
                viewPresentedDocument.FocusedRow = item;
            }
        }

        /// <summary>
        /// Removes the focused presented-document row when both it and the collection exist.
        /// </summary>
        private void tir_bDeletePresentedDocument_Click(object sender, RoutedEventArgs e)
        {
            PresentedDocumentsItem item = gridPresentedDocument.GetFocusedRow() as PresentedDocumentsItem;
            MDPGoods goods = GetGoody(this.fGoodyIndex);
            if (goods.PresenredDocuments != null && item != null)
            {
                goods.PresenredDocuments.List.Remove(item);
            }
        }

        /// <summary>
        /// After a Yes answer clears the presented documents and adds one blank row, without moving
        /// the grid focus to it.
        /// </summary>
        private void tir_bDeleteAllPresentedDocument_Click(object sender, RoutedEventArgs e)
        {
            MDPGoods goods = GetGoody(this.fGoodyIndex);
            if (goods.PresenredDocuments != null && goods.PresenredDocuments.List.Count > 0)
            {
                MessageBoxResult m = MessageBox.Show("Вы действительно хотите удалить все записи?",
                "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (m == MessageBoxResult.Yes)
                {
                    goods.PresenredDocuments.List.Clear();
                    PresentedDocumentsItem item = new PresentedDocumentsItem(this.DataSource.MainObject);
                    goods.PresenredDocuments.List.Add(item);
                }
            }
        }

        /// <summary>
        /// Same 1-based row numbering for the presented-documents grid.
        /// </summary>
        private void tir_gridPresentedDocument_CustomUnboundColumnData(object sender, DevExpress.Xpf.Grid.GridColumnDataEventArgs e)
        {
            if (e.Column.FieldName == "NumRow" && e.IsGetData)
                e.Value = this.gridPresentedDocument.GetRowHandleByListIndex(e.ListSourceRowIndex) + 1;
        }

        /// <summary>
        /// Customs lookup with the same dictionary keys as the destination lookup, applied to the
        /// focused preceding-document row.
        /// </summary>
        private void tir_linkPrecedingDocumentCustomsCode_Click(object sender, RoutedEventArgs e)
        {
            if (gridPrecedingDocument.View.FocusedRow != null)
            {
                DateTime dd = Service.GTDService.GetDocumentDate(DataSource);
                BrokerDataClasses.AppData.Dictionarys.GetDictionary(14, 570, dd).Exec(gridPrecedingDocument.View.FocusedRow);
            }
        }

        /// <summary>
        /// Pastes from the buffer chosen by the menu item name: a new row is created for the
        /// buffered row's MainObject, filled with Assign, and appended to the list the grid
        /// currently shows, which belongs to the goods linked last. The cast requires that list to
        /// be a BindingList of the row type. The buffer is then cleared, so each copy is pasted
        /// once, and the menu refresh disables the paste item again.
        /// </summary>
        private void itemPastCopy_Click(object sender, RoutedEventArgs e)
        {
            MenuItem mi = sender as MenuItem;
            // The suffix _1 selects the preceding-documents grid and _2 the presented-documents
            // grid; these names must match the menu items defined in XAML.
            if (mi.Name == "itempast_1")
            {
                if (PrecedingDocument_bufer == null)
                {
                    return;
                }
                PrecedingDocumentItem pdi = new PrecedingDocumentItem(PrecedingDocument_bufer.MainObject);
                pdi.Assign(PrecedingDocument_bufer);
                ((BindingList<PrecedingDocumentItem>)gridPrecedingDocument.ItemsSource).Add(pdi);
                PrecedingDocument_bufer = null;
            }
            else if (mi.Name == "itempast_2")
            {
                if (PrecededDocument_bufer == null)
                {
                    return;
                }
                PresentedDocumentsItem pdi = new PresentedDocumentsItem(PrecededDocument_bufer.MainObject);
                pdi.Assign(PrecededDocument_bufer);
                ((BindingList<PresentedDocumentsItem>)gridPresentedDocument.ItemsSource).Add(pdi);
                PrecededDocument_bufer = null;
            }
            RefreshContextMenuForGrid();
        }

        /// <summary>
        /// Stores the focused row of the chosen grid in its buffer; a focused row of another type
        /// stores null through the as cast. Only a reference is kept, and its values are copied at
        /// paste time.
        /// </summary>
        private void itemCopy_Click(object sender, RoutedEventArgs e)
        {
            MenuItem mi = sender as MenuItem;
            if (mi.Name == "itemCopy_1")
            {
                if (gridPrecedingDocument.View.FocusedRow != null)
                {
                    PrecedingDocument_bufer = gridPrecedingDocument.View.FocusedRow as PrecedingDocumentItem;
                }
            }
            else if (mi.Name == "itemCopy_2")
            {
                if (gridPresentedDocument.View.FocusedRow != null)
                {
                    PrecededDocument_bufer = gridPresentedDocument.View.FocusedRow as PresentedDocumentsItem;
                }
            }
            RefreshContextMenuForGrid();
        }

        /// <summary>
        /// Hands the focused row to DataSource.DocumentItemForAll together with the current
        /// shipment and goods indices, which decides what is copied where.
        /// </summary>
        private void itemCopyAll_Click(object sender, RoutedEventArgs e)
        {
            MenuItem mi = sender as MenuItem;
            if (mi.Name == "itemCopyAll_1")
            {
                if (gridPrecedingDocument.View.FocusedRow != null)
                {
                    DataSource.DocumentItemForAll(gridPrecedingDocument.View.FocusedRow as PrecedingDocumentItem, ShipmentIndex, GoodyIndex);
                }
            }
            else if (mi.Name == "itemCopyAll_2")
            {
                if (gridPresentedDocument.View.FocusedRow != null)
                {
                    DataSource.DocumentItemForAll(gridPresentedDocument.View.FocusedRow as PresentedDocumentsItem, ShipmentIndex, GoodyIndex);
                }
            }
            RefreshContextMenuForGrid();
        }

        /// <summary>
        /// Enables each paste menu item only while its copy buffer holds a row.
        /// </summary>
        private void RefreshContextMenuForGrid()
        {
            this.itempast_1.IsEnabled = (PrecedingDocument_bufer != null);
            this.itempast_2.IsEnabled = (PrecededDocument_bufer != null);
        }

        /// <summary>
        /// Sorts the presented documents of the last linked goods by PrPresentedDocumentModeCode.
        /// OrderBy is stable, so rows with equal codes keep their relative order: codes B, A, B2
        /// with B equal to B2 become A, B, B2. The same row objects are cleared and re-added in the
        /// new order, and the grid's ItemsSource is set again to that list.
        /// </summary>
        private void bSort_click(object sender, RoutedEventArgs e)
        {
            if(MdpGoods == null) { return; }
            List<PresentedDocumentsItem> lstPDI = MdpGoods.PresenredDocuments.List.OrderBy(s => s.PrPresentedDocumentModeCode).ToList();
            MdpGoods.PresenredDocuments.List.Clear();
            foreach (var item in lstPDI)
            {
                MdpGoods.PresenredDocuments.List.Add(item);
            }
            gridPresentedDocument.ItemsSource = MdpGoods.PresenredDocuments.List;
        }

        /// <summary>
        /// Deletes, from every goods item of the current shipment, each presented document equal to
        /// a selected row by mode code, number and date, so matching rows in other goods are
        /// removed too, together with the selected row itself.
        /// </summary>
        private void MenuItemDeleteDocsAllGoods_Click(object sender, RoutedEventArgs e)
        {
            if(viewPresentedDocument.SelectedRows == null) { return; }

            MessageBoxResult m = MessageBox.Show("Удалить выбранные документы со всех товаров?",
            "Продолжить?", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (MessageBoxResult.Yes != m) { return; } 

            // The selection is copied to a list so the loop works on a fixed set while rows are
            // being removed.
            List<object> vsr = viewPresentedDocument.SelectedRows.ToList();
            ShipmentInfo shipment = GetShipment(ShipmentIndex);
            foreach (MDPGoods goods in shipment.Goods)
            {
                // Walks each list backwards so RemoveAt does not shift rows not yet visited. With
                // [X, Y, X2] where X2 equals the selected X: i=2 removes X2, i=1 keeps Y, i=0
                // removes X, leaving [Y].
                for (int i = goods.PresenredDocuments.List.Count - 1; i >= 0; i--)
                {
                    foreach (var item in vsr)
                    {
                        PresentedDocumentsItem pdi = (item as PresentedDocumentsItem);
                        if (pdi.PrPresentedDocumentModeCode == goods.PresenredDocuments.List[i].PrPresentedDocumentModeCode &&
                            pdi.PrDocumentNumber == goods.PresenredDocuments.List[i].PrDocumentNumber &&
                            pdi.PrDocumentDate == goods.PresenredDocuments.List[i].PrDocumentDate)
                        { 
                            goods.PresenredDocuments.List.RemoveAt(i);
                            // Once row i has been removed, no further selected rows are compared
                            // against that position.
                            break;
                        }
                    }
                }
            }
        }
    }
}
