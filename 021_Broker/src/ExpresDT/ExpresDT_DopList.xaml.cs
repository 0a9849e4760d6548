/*
 * Edits the shipments of an ExpresDT document and the goods inside each shipment. Each shipment
 * carries a consignor and a consignee, and each goods item carries a presented-documents grid.
 * Assigning DataSource subscribes to the document's reset event and selects shipment 0. The
 * ShipmentIndex setter rebinds every consignor and consignee editor to the chosen shipment, then
 * resets GoodyIndex to 0, which rebinds the goods editors and the grid. Navigation buttons, add
 * and delete buttons and the number editors move between records through these two setters. Link
 * handlers and F2 open reference dictionaries that fill sub-objects of the current shipment or
 * goods, and a one-row buffer supports copy and paste in the grid.
 */
using BaseDict;
using Broker.CommonControls;
using Broker.SprDlg;
using BrokerDataClasses;
using static BrokerDataClasses.AppData;
using BrokerDataClasses.ExpresDT;
using BrokerDataClasses.Service;
using BrokerDataClasses.Spr;
using CommonControl;
using DevExpress.Xpf.Grid;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace Broker.ExpresDT
{
	/// <summary>
	///     Логика взаимодействия для ExpresDT_DopList.xaml
	/// </summary>
	public partial class ExpresDT_DopList : UserControl
	{
		/// <summary>
		/// Backing field for the LayerManager property; it is only stored and returned here.
		/// </summary>
		protected LayerManager fLayerManager;
		public static readonly DependencyProperty DataSourceProperty;
		/// <summary>
		/// Static, so it is shared by every instance and holds whichever control last had its
		/// DataSource changed.
		/// </summary>
		static ExpresDT_DopList fThis;
		/// <summary>
		/// Zero-based index into DataSource.ShipmentInfo; the user sees it plus one in
		/// eSelectedShipment.
		/// </summary>
		int fShipmentIndex;
		/// <summary>
		/// Zero-based index into the Goods list of the current shipment; the user sees it plus one
		/// in eGoodyNum.
		/// </summary>
		int fGoodyIndex;
		/// <summary>
		/// Last goods item bound by DoLinkGoody; bSort_click sorts this item's documents and does
		/// nothing while it is still null.
		/// </summary>
		ExpresDTGoods ExpresDTGoods;

		public ExpresDT_DopList()
		{
			InitializeComponent();
			// DateTime.MinValue is set as the editors' null value, so an identity-card date
			// holding MinValue is treated as empty by the date editors.
			eConsignorDocDate.NullValue = DateTime.MinValue;
			eConsigneeDocDate.NullValue = DateTime.MinValue;
			// The document-kind editor is hidden here, although DoLinkGoody still binds it.
			eDocumentKind.Visibility = Visibility.Hidden;
			// The paste buffer starts null, so this call leaves the paste menu item disabled.
			RefreshContextMenuForGrid();
		}

		public LayerManager LayerManager
		{
			get { return fLayerManager; }
			set { fLayerManager = value; }
		}

		public int MaxCapacity
		{
			get { return 120; }
		}

		/// <summary>
		/// Registers DataSource as a dependency property with DataSourceChanged as its callback, so
		/// both bindings and direct assignment run the relinking.
		/// </summary>
		static ExpresDT_DopList()
		{
			PropertyMetadata metadata = new PropertyMetadata(new PropertyChangedCallback(DataSourceChanged));
			DataSourceProperty = DependencyProperty.Register("DataSource", typeof(BrokerDataClasses.ExpresDT.ExpresDT), typeof(ExpresDT_DopList), metadata);
		}

		public BrokerDataClasses.ExpresDT.ExpresDT DataSource
		{
			get { return GetValue(DataSourceProperty) as BrokerDataClasses.ExpresDT.ExpresDT; }
			set { SetValue(DataSourceProperty, value); }
		}

		public PresentedDocumentsItem PrecededDocument_bufer;

		/// <summary>
		/// Casts the new value and subscribes to its reset event, so the document must be non-null.
		/// Setting ShipmentIndex to 0 then binds the first shipment and its first goods, so the
		/// document must have at least one shipment.
		/// </summary>
		static void DataSourceChanged(
			DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			fThis = (ExpresDT_DopList)sender;
			BrokerDataClasses.ExpresDT.ExpresDT createDT = (BrokerDataClasses.ExpresDT.ExpresDT)e.NewValue;
			createDT.ResetBindingExpresDT += fThis.data_ResetBindingExpresDT;
			fThis.ShipmentIndex = 0;
			fThis.UpdateShipmentCount();
		}

		/// <summary>
		/// Raised by the document when its bindings are reset; selects the last shipment (three
		/// shipments give index 2) and refreshes the count display.
		/// </summary>
		private void data_ResetBindingExpresDT(object sender, EventArgs e)
		{
			ShipmentIndex = DataSource.ShipmentInfo.Count - 1;
			UpdateShipmentCount();
		}

		public event EventHandler ShipmentIndexChanged;
		public int ShipmentIndex
		{
			get
			{
				return fShipmentIndex;
			}
			set
			{
				// Only negative values are clamped; there is no upper clamp, so callers check
				// against ShipmentInfo.Count before assigning.
				value = value < 0 ? 0 : value;
				// Stored before anything else, because DoLinkShipment's radio-button handlers,
				// UpdateGoodyCount and GetGoody all read the current shipment through
				// ShipmentIndex.
				fShipmentIndex = value;
				ShipmentInfo shipment = GetShipment(value);
				DoLinkShipment(shipment);
				// Every shipment change starts at its first goods item, so that shipment must
				// contain at least one goods item.
				GoodyIndex = 0;
				eSelectedShipment.Text = (fShipmentIndex + 1).ToString();

				// Raised last, after all editors already point at the new shipment.
				if (ShipmentIndexChanged != null)
					ShipmentIndexChanged(this, new EventArgs());
			}
		}

		public int GoodyIndex
		{
			get
			{
				return fGoodyIndex;
			}
			set
			{
				// Clamps negatives to 0, which is how deleting the first goods item ends up at the
				// new first item; there is no upper check, so GetGoody throws for an index past
				// the end.
				fGoodyIndex = value < 0 ? 0 : value;
				ExpresDTGoods goody = GetGoody(fGoodyIndex);
				DoLinkGoody(goody);
				eGoodyNum.Text = (fGoodyIndex + 1).ToString();
			}
		}

		public void UpdateShipmentCount()
		{
			eCountShipments.Text = DataSource.ShipmentInfo.Count.ToString();
		}

		public void UpdateGoodyCount()
		{
			ShipmentInfo shipment = GetShipment(ShipmentIndex);
			eCountGoodys.Text = shipment.Goods.Count.ToString();
		}

		/// <summary>
		/// Indexes the current shipment's Goods without a bounds check; callers keep index within
		/// 0..Count-1.
		/// </summary>
		ExpresDTGoods GetGoody(int index)
		{
			ShipmentInfo shipment = GetShipment(ShipmentIndex);
			return shipment.Goods[index];
		}

		void DoLinkShipment(ShipmentInfo data)
		{
			// A null shipment leaves all editors bound to whatever they showed before.
			if (data == null)
				return;

			// Отправитель_получатель
			if (data.Consignor.IsOrganization)
			{
				// Setting the buttons raises their Checked handlers, which write IsOrganization
				// back to the shipment just selected. That write returns the value just read,
				// because both handlers take it from the organization button.
				rbConsignorOrganization.IsChecked = true;
				rbConsignorFiz.IsChecked = false;
			}
			else
			{
				rbConsignorOrganization.IsChecked = false;
				rbConsignorFiz.IsChecked = true;
			}

			// Each SetBinding replaces the editor's previous binding, so after this method no
			// consignor or consignee editor still points at the previous shipment.
			Binding newBinding;

			newBinding = new Binding("OrganizationName");
			newBinding.Source = data.Consignor;
			eConsignorOrganizationName.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, newBinding);

			newBinding = new Binding("IndNakladnaya");
			newBinding.Source = data;
			TextEdit_IndNakladnaya.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, newBinding);

			newBinding = new Binding("BIN");
			newBinding.Source = data.Consignor;
			eConsignorBIN.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, newBinding);

			newBinding = new Binding("Code");
			// Sources are nested objects captured now. If the shipment later gets a new Address,
			// Country or IdentityCard object, these editors keep the old one until the next
			// DoLinkShipment, and a null nested object throws here.
			newBinding.Source = data.Consignor.Address.Country;
			eConsignorCountryCode.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, newBinding);

			newBinding = new Binding("Code");
			newBinding.Source = data.Consignor.IdentityCard.Country;
			Sender_docs_countrycode.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, newBinding);

			newBinding = new Binding("Name");
			newBinding.Source = data.Consignor.Address.Country;
			eConsignorCountryName.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, newBinding);

			newBinding = new Binding("Region");
			newBinding.Source = data.Consignor.Address;
			eConsignorObl.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, newBinding);

			newBinding = new Binding("City");
			newBinding.Source = data.Consignor.Address;
			eConsignorNPunkt.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, newBinding);

			newBinding = new Binding("StreetHouse");
			newBinding.Source = data.Consignor.Address;
			eConsignorStreetHouse.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, newBinding);

			// Contacts is passed as the DataContext of the Contacts control, two-way, so the
			// control can write back to the address.
			newBinding = new Binding("Contacts") { Source = data.Consignor.Address, Mode = BindingMode.TwoWay };
			EContactsConsignor.SetBinding(CommonControls.Contacts.DataContextProperty, newBinding);

			newBinding = new Binding("IdentityCardType");
			newBinding.Source = data.Consignor.IdentityCard;
			eConsignorDocCode.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, newBinding);

			newBinding = new Binding("IdentityCardName");
			newBinding.Source = data.Consignor.IdentityCard;
			eConsignorDocName.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, newBinding);

			newBinding = new Binding("IdentityCardNumber");
			newBinding.Source = data.Consignor.IdentityCard;
			eConsignorDocNumber.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, newBinding);

			newBinding = new Binding("IdentityCardSeries");
			newBinding.Source = data.Consignor.IdentityCard;
			eConsignorDocSeries.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, newBinding);

			newBinding = new Binding("IdentityCardDate");
			newBinding.Source = data.Consignor.IdentityCard;
			eConsignorDocDate.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, newBinding);

			// 8 Получатель
			if (data.Consignee.IsOrganization)
			{
				rbConsigneeOrganization.IsChecked = true;
				rbConsigneeFiz.IsChecked = false;
			}
			else
			{
				rbConsigneeOrganization.IsChecked = false;
				rbConsigneeFiz.IsChecked = true;
			}

			newBinding = new Binding("OrganizationName");
			newBinding.Source = data.Consignee;
			eConsigneeOrganizationName.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, newBinding);

			newBinding = new Binding("BIN");
			newBinding.Source = data.Consignee;
			eConsigneeBIN.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, newBinding);

			newBinding = new Binding("Code");
			newBinding.Source = data.Consignee.Address.Country;
			eConsigneeCountryCode.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, newBinding);

			newBinding = new Binding("Name");
			newBinding.Source = data.Consignee.Address.Country;
			eConsigneeCountryName.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, newBinding);

			newBinding = new Binding("Region");
			newBinding.Source = data.Consignee.Address;
			eConsigneeObl.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, newBinding);

			newBinding = new Binding("City");
			newBinding.Source = data.Consignee.Address;
			eConsigneeNPunkt.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, newBinding);

			newBinding = new Binding("StreetHouse");
			newBinding.Source = data.Consignee.Address;
			eConsigneeStreetHouse.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, newBinding);

			newBinding = new Binding("Contacts") { Source = data.Consignee.Address, Mode = BindingMode.TwoWay };
			EContactsConsignee.SetBinding(CommonControls.Contacts.DataContextProperty, newBinding);

			newBinding = new Binding("IdentityCardType");
			newBinding.Source = data.Consignee.IdentityCard;
			eConsigneeDocCode.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, newBinding);

			newBinding = new Binding("Code");
			newBinding.Source = data.Consignee.IdentityCard.Country;
			Resiver_docs_countrycode.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, newBinding);

			newBinding = new Binding("IdentityCardName");
			newBinding.Source = data.Consignee.IdentityCard;
			eConsigneeDocName.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, newBinding);

			newBinding = new Binding("IdentityCardNumber");
			newBinding.Source = data.Consignee.IdentityCard;
			eConsigneeDocNumber.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, newBinding);

			newBinding = new Binding("IdentityCardSeries");
			newBinding.Source = data.Consignee.IdentityCard;
			eConsigneeDocSeries.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, newBinding);

			newBinding = new Binding("IdentityCardDate");
			newBinding.Source = data.Consignee.IdentityCard;
			eConsigneeDocDate.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, newBinding);

			// Done last so the goods count shown belongs to the newly bound shipment.
			UpdateGoodyCount();
		}
		
		/// <summary>
		/// Rebinds every goods editor to data and stores data in the ExpresDTGoods field for
		/// sorting; a null item changes nothing.
		/// </summary>
		public void DoLinkGoody(ExpresDTGoods data)
		{
			if (data == null)
				return;
			ExpresDTGoods = data;
			Binding newBinding;
			newBinding = new Binding("GoodyNum");
			newBinding.Source = data;
			// One-way, so the goods number shown cannot be edited back into the item.
			newBinding.Mode = BindingMode.OneWay;
			eGoodsNumeric.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, newBinding);

			newBinding = new Binding("TNVEDCode") { Source = data, Mode = BindingMode.TwoWay };
			eGoodsTNVEDCode.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, newBinding);

			newBinding = new Binding("Description");
			newBinding.Source = data;
			eGoodsDescription.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, newBinding);

			newBinding = new Binding("Premechanie");
			newBinding.Source = data;
			eGoodsPremechanie.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, newBinding);

			newBinding = new Binding("Quantity");
			newBinding.Source = data;
			eSupplementaryGoodsQuantity.SetBinding(NumericEdit.EditValueProperty, newBinding);

			newBinding = new Binding("GrossWeight");
			newBinding.Source = data;
			eGrossWeightQuantity.SetBinding(NumericEdit.EditValueProperty, newBinding);

			newBinding = new Binding("NetWeight");
			newBinding.Source = data;
			eNetWeightQuantity.SetBinding(NumericEdit.EditValueProperty, newBinding);

			newBinding = new Binding("InvoicedCost");
			newBinding.Source = data;
			eInvoicedCost.SetBinding(NumericEdit.EditValueProperty, newBinding);

			newBinding = new Binding("CustomCost");
			newBinding.Source = data;
			eCustomCost.SetBinding(NumericEdit.EditValueProperty, newBinding);

			newBinding = new Binding("Code");
			newBinding.Source = data.Currency;
			eInvoicedCostCurrencyCode.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, newBinding);

			newBinding = new Binding("DocumentKind");
			newBinding.Source = data;
			eDocumentKind.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, newBinding);

			newBinding = new Binding("PrecedingDocumentNumber");
			newBinding.Source = data;
			ePrecedingDocumentNumber.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, newBinding);

			// When the item has no PresenredDocuments, the grid's ItemsSource and IsEnabled
			// binding stay as they were for the previous item.
			if (data.PresenredDocuments != null)
			{
				gridPresentedDocument.ItemsSource = data.PresenredDocuments.List;
				// The grid is enabled only while the document list reports HasItems.
				gridPresentedDocument.SetBinding(UIElement.IsEnabledProperty,
					new Binding("HasItems") { Source = data.PresenredDocuments, Mode = BindingMode.OneWay });
			}

			newBinding = new Binding("TTNNumber");
			newBinding.Source = data;
			eTTNNumber.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, newBinding);
		}

		/// <summary>
		/// Reads DataSource.ShipmentInfo directly, so DataSource must be set and index in range.
		/// </summary>
		ShipmentInfo GetShipment(int index)
		{
			return DataSource.ShipmentInfo[index];
		}

		private void bAddShipment_Click(object sender, RoutedEventArgs e)
		{
			// The new shipment is appended and selected. The setter then binds it and its goods
			// item 0, and the count display is refreshed afterwards.
			ShipmentInfo data = new ShipmentInfo(DataSource);
			DataSource.ShipmentInfo.Add(data);
			ShipmentIndex = DataSource.ShipmentInfo.IndexOf(data);
			UpdateShipmentCount();
		}

		private void bDeleteShipment_Click(object sender, RoutedEventArgs e)
		{
			// The last remaining shipment cannot be deleted, which keeps GetShipment(0) valid.
			if (DataSource.ShipmentInfo.Count == 1)
				return;
			MessageBoxResult result =
				MessageBox.Show(
					"Вы действительно хотите удалить сведения о товарной партии?",
					"Внимание!", MessageBoxButton.OKCancel, MessageBoxImage.Question);
			if (result == MessageBoxResult.OK)
			{
				DataSource.ShipmentInfo.RemoveAt(ShipmentIndex);
				// Selects the previous shipment. With three shipments, deleting index 2 gives
				// index 1; deleting index 0 gives -1, which the setter clamps to 0, showing the
				// former second shipment.
				ShipmentIndex--;
				UpdateShipmentCount();
			}
		}

		private void bNextShipment_Click(object sender, RoutedEventArgs e)
		{
			// Moves only while a later shipment exists, so the index never passes Count-1.
			if (ShipmentIndex < DataSource.ShipmentInfo.Count - 1)
				ShipmentIndex++;
		}

		private void bPriorShipment_Click(object sender, RoutedEventArgs e)
		{
			if (ShipmentIndex > 0) ShipmentIndex--;
		}
		
		private void bAddGody_Click(object sender, RoutedEventArgs e)
		{
			ShipmentInfo shipment = GetShipment(ShipmentIndex);
			// The new goods item is appended to the current shipment and selected, and focus moves
			// to its TNVED code editor so typing can start there.
			ExpresDTGoods data = new ExpresDTGoods(DataSource);
			shipment.Goods.Add(data);
			GoodyIndex = shipment.Goods.IndexOf(data);
			eGoodsTNVEDCode.Focus();
			UpdateGoodyCount();
		}

		private void bDeleteGoody_Click(object sender, RoutedEventArgs e)
		{
			ShipmentInfo shipment = GetShipment(ShipmentIndex);
			// The last remaining goods item of a shipment cannot be deleted, which keeps
			// GetGoody(0) valid.
			if (shipment.Goods.Count == 1)
				return;
			MessageBoxResult result =
				MessageBox.Show(
					"Вы действительно хотите удалить текущий товар?",
					"Внимание!", MessageBoxButton.OKCancel, MessageBoxImage.Question);
			if (result == MessageBoxResult.OK)
			{
				shipment.Goods.RemoveAt(GoodyIndex);
				// Same step-back as shipments: deleting item 0 gives -1, which GoodyIndex clamps
				// to 0.
				GoodyIndex--;
				UpdateGoodyCount();
			}
		}

		private void eNextGoody_Click(object sender, RoutedEventArgs e)
		{
			ShipmentInfo shipment = GetShipment(ShipmentIndex);
			// Moves only while the current shipment has a later goods item.
			if (GoodyIndex < shipment.Goods.Count - 1)
				GoodyIndex++;
		}

		private void ePriorGoody_Click(object sender, RoutedEventArgs e)
		{
			ShipmentInfo shipment = GetShipment(ShipmentIndex);
			if (GoodyIndex > 0)
				GoodyIndex--;
		}

		/// <summary>
		/// Both consignor handlers take the value from the organization button, so checking either
		/// button stores the same flag: true only when the organization button is checked.
		/// </summary>
		private void rbConsignorOrganization_Checked(object sender, RoutedEventArgs e)
		{
			ShipmentInfo data = GetShipment(ShipmentIndex);
			data.Consignor.IsOrganization = rbConsignorOrganization.IsChecked == true;
		}

		private void rbConsignorFiz_Checked(object sender, RoutedEventArgs e)
		{
			ShipmentInfo data = GetShipment(ShipmentIndex);
			data.Consignor.IsOrganization = rbConsignorOrganization.IsChecked == true;
		}

		private void rbConsigneeOrganization_Checked(object sender, RoutedEventArgs e)
		{
			ShipmentInfo data = GetShipment(ShipmentIndex);
			data.Consignee.IsOrganization = rbConsigneeOrganization.IsChecked == true;
		}

		/// <summary>
		/// As on the consignor side, IsOrganization follows the organization button alone,
		/// whichever button raised the event.
		/// </summary>
		private void rbConsigneeFiz_Checked(object sender, RoutedEventArgs e)
		{
			ShipmentInfo data = GetShipment(ShipmentIndex);
			data.Consignee.IsOrganization = rbConsigneeOrganization.IsChecked == true;
		}

		/// <summary>
		/// Opens dictionary 20 with the whole consignor object; the RNN link below opens the same
		/// dictionary with the same object.
		/// </summary>
		private void linkConsignorBIN_Click(object sender, RoutedEventArgs e)
		{
			ShipmentInfo data = GetShipment(ShipmentIndex);
			BrokerDataClasses.AppData.Dictionarys.GetDictionary(20).Exec(data.Consignor, null);
		}

		/// <summary>
		/// The category and KATO links both pass the consignor's ITN, to dictionaries 28 and 29.
		/// </summary>
		private void linkConsignorCategory_Click(object sender, RoutedEventArgs e)
		{
			ShipmentInfo data = GetShipment(ShipmentIndex);
			BrokerDataClasses.AppData.Dictionarys.GetDictionary(28).Exec(data.Consignor.ITN, null);
		}

		private void linkConsignorKATO_Click(object sender, RoutedEventArgs e)
		{
			ShipmentInfo data = GetShipment(ShipmentIndex);
			BrokerDataClasses.AppData.Dictionarys.GetDictionary(29).Exec(data.Consignor.ITN, null);
		}

		private void linkConsignorRNN_Click(object sender, RoutedEventArgs e)
		{
			ShipmentInfo data = GetShipment(ShipmentIndex);
			BrokerDataClasses.AppData.Dictionarys.GetDictionary(20).Exec(data.Consignor, null);
		}

		/// <summary>
		/// This dictionary is requested for the document date from GTDService.GetDocumentDate, and
		/// it fills the consignor address country.
		/// </summary>
		private void linkConsignorCountryCode_Click(object sender, RoutedEventArgs e)
		{
			ShipmentInfo data = GetShipment(ShipmentIndex);
			DateTime doc_date = GTDService.GetDocumentDate(DataSource);
			BrokerDataClasses.AppData.Dictionarys.GetDictionary(1, doc_date).Exec(data.Consignor.Address.Country, null);
		}

		/// <summary>
		/// Despite the handler's name, dictionary 24 receives the consignor's identity card.
		/// </summary>
		private void linkConsignorOrgName_Click(object sender, RoutedEventArgs e)
		{
			ShipmentInfo data = GetShipment(ShipmentIndex);
			BrokerDataClasses.AppData.Dictionarys.GetDictionary(24).Exec(data.Consignor.IdentityCard, null);
		}

		private void linkConsignorDocumentCode_Click(object sender, RoutedEventArgs e)
		{
			ShipmentInfo data = GetShipment(ShipmentIndex);
			BrokerDataClasses.AppData.Dictionarys.GetDictionary(23).Exec(data.Consignor.IdentityCard, null);
		}

		/// <summary>
		/// Consignee handlers mirror the consignor ones and act on data.Consignee of the current
		/// shipment.
		/// </summary>
		private void linkConsigneeBIN_Click(object sender, RoutedEventArgs e)
		{
			ShipmentInfo data = GetShipment(ShipmentIndex);
			BrokerDataClasses.AppData.Dictionarys.GetDictionary(20).Exec(data.Consignee, null);
		}

		private void linkConsigneeKATO_Click(object sender, RoutedEventArgs e)
		{
			ShipmentInfo data = GetShipment(ShipmentIndex);
			BrokerDataClasses.AppData.Dictionarys.GetDictionary(29).Exec(data.Consignee.ITN, null);
		}

		private void linkConsigneeCategory_Click(object sender, RoutedEventArgs e)
		{
			ShipmentInfo data = GetShipment(ShipmentIndex);
			BrokerDataClasses.AppData.Dictionarys.GetDictionary(28).Exec(data.Consignee.ITN, null);
		}

		private void linkConsigneeRNN_Click(object sender, RoutedEventArgs e)
		{
			ShipmentInfo data = GetShipment(ShipmentIndex);
			BrokerDataClasses.AppData.Dictionarys.GetDictionary(20).Exec(data.Consignee, null);
		}

		private void linkConsigneeCountryCode_Click(object sender, RoutedEventArgs e)
		{
			ShipmentInfo data = GetShipment(ShipmentIndex);
			DateTime doc_date = GTDService.GetDocumentDate(DataSource);
			BrokerDataClasses.AppData.Dictionarys.GetDictionary(1, doc_date).Exec(data.Consignee.Address.Country, null);
		}

		private void linkConsigneeDocumentCode_Click(object sender, RoutedEventArgs e)
		{
			ShipmentInfo data = GetShipment(ShipmentIndex);
			BrokerDataClasses.AppData.Dictionarys.GetDictionary(23).Exec(data.Consignee.IdentityCard, null);
		}

		private void linkConsigneeOrgName_Click(object sender, RoutedEventArgs e)
		{
			ShipmentInfo data = GetShipment(ShipmentIndex);
			BrokerDataClasses.AppData.Dictionarys.GetDictionary(24).Exec(data.Consignee.IdentityCard, null);
		}

		/// <summary>
		/// Goods-level pickers work on GetGoody(GoodyIndex), the goods item currently shown.
		/// </summary>
		private void linkSupplementaryMeasureUnitCode_Click(object sender, RoutedEventArgs e)
		{
			var goody = GetGoody(GoodyIndex);
			DateTime doc_date = GTDService.GetDocumentDate(DataSource);
			BrokerDataClasses.AppData.Dictionarys.GetDictionary(2, doc_date).Exec(goody.EdIzm, null);
		}

		private void linkInvoicedCostCurrencyCode_Click(object sender, RoutedEventArgs e)
		{
			var goody = GetGoody(GoodyIndex);
			DateTime doc_date = GTDService.GetDocumentDate(DataSource);
			BrokerDataClasses.AppData.Dictionarys.GetDictionary(12, doc_date).Exec(goody.Currency, null);
		}

		private void ClassKeyUp(object sender, KeyEventArgs e)
		{
			// Enter moves focus to the next element and is marked handled, so it does not reach
			// other handlers.
			if (e.Key == Key.Return)
			{
				((UIElement)e.OriginalSource).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
				e.Handled = true;
				return;
			}
			// F2 opens the picker that belongs to the editor that raised the event.
			if (e.Key == Key.F2)
			{
				OpenGraf(sender);
				return;
			}
		}
		
		/// <summary>
		/// Maps an editor to its link handler, which is called with null arguments because none of
		/// them reads sender or e. The code and name editors of a country open the same picker, and
		/// editors not listed do nothing.
		/// </summary>
		void OpenGraf(object sender)
		{
			if (sender == eConsignorBIN)
			{
				linkConsignorBIN_Click(null, null);
				return;
			}
			if (sender == eConsignorCountryCode)
			{
				linkConsignorCountryCode_Click(null, null);
				return;
			}
			if (sender == eConsignorCountryName)
			{
				linkConsignorCountryCode_Click(null, null);
				return;
			}
			if (sender == eConsignorDocCode)
			{
				linkConsignorDocumentCode_Click(null, null);
				return;
			}
			if (sender == eConsigneeBIN)
			{
				linkConsigneeBIN_Click(null, null);
				return;
			}
			if (sender == eConsigneeCountryCode)
			{
				linkConsigneeCountryCode_Click(null, null);
				return;
			}
			if (sender == eConsigneeCountryName)
			{
				linkConsigneeCountryCode_Click(null, null);
				return;
			}
			if (sender == eConsigneeDocCode)
			{
				linkConsigneeDocumentCode_Click(null, null);
				return;
			}
			if (sender == eInvoicedCostCurrencyCode)
			{
				linkInvoicedCostCurrencyCode_Click(null, null);
				return;
			}
			if (sender == eGoodsTNVEDCode)
			{
				linkGoodsTNVEDCode_Click(null, null);
			}
		}

		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
		}

		/// <summary>
		/// The `as` casts mean the window from dictionary 7 must be a dlgTnvedTree, or setting its
		/// properties throws. The tree gets a minimum code length of 2 and opens on the code
		/// currently typed.
		/// </summary>
		void linkGoodsTNVEDCode_Click(object sender, RoutedEventArgs e)
		{
			ExpresDTGoods goody = GetGoody(GoodyIndex);

			DateTime doc_date = GTDService.GetDocumentDate(DataSource);
			BaseDictionary spr = BrokerDataClasses.AppData.Dictionarys.GetDictionary(7, doc_date);

			BaseDictWindow fdlg = spr.NewWindow();
			(fdlg as dlgTnvedTree).MinLength = 2;
			(fdlg as dlgTnvedTree).CodeToSelect = eGoodsTNVEDCode.Text;

			spr.ExecWindowed(goody, fdlg, false);
		}

		void tir_linkPrPresentedDocumentModeCode_Click(object sender, RoutedEventArgs e)
		{
			// Works on the focused grid row; with no focused row nothing opens.
			PresentedDocumentsItem docs = gridPresentedDocument.GetFocusedRow() as PresentedDocumentsItem;
			if (docs != null)
			{
				DateTime doc_date = GTDService.GetDocumentDate(DataSource);
				BrokerDataClasses.AppData.Dictionarys.GetDictionary(33, doc_date).Exec(docs, null);
			}
		}

		void tir_bAddPresentedDocument_Click(object sender, RoutedEventArgs e)
		{
			ExpresDTGoods goody = null;
			// Blank rows are removed before appending, so repeated clicks leave one new empty row
			// focused rather than several.
			goody = GetGoody(fGoodyIndex);
			if (goody.PresenredDocuments != null)
			{
				goody.PresenredDocuments.RemoveBlankRows();
				PresentedDocumentsItem item = new PresentedDocumentsItem(goody.MainObject);
				goody.PresenredDocuments.List.Add(item);
				viewPresentedDocument.FocusedRow = item;
			}
		}

		void tir_bDeletePresentedDocument_Click(object sender, RoutedEventArgs e)
		{
			// delete a focused row
			PresentedDocumentsItem row =
				gridPresentedDocument.GetFocusedRow() as PresentedDocumentsItem;
			// Removes the focused row with no confirmation; nothing happens without a focused row
			// or a document list.
			ExpresDTGoods goody = null;
			goody = GetGoody(fGoodyIndex);
			if (goody.PresenredDocuments != null && row != null)
				goody.PresenredDocuments.List.Remove(row);

		}

		void tir_bDeleteAllPresentedDocument_Click(object sender, RoutedEventArgs e)
		{
			// delete a all rows
			ExpresDTGoods goody = null;
			// Asks only when the list has rows. On Yes, it clears the list and appends one new
			// item, so the list is left with a single blank row rather than empty.
			goody = GetGoody(fGoodyIndex);
			if (goody.PresenredDocuments != null && goody.PresenredDocuments.List.Count > 0)
			{
				MessageBoxResult result =
					MessageBox.Show(
						"Вы действительно хотите удалить все записи?",
						"Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
				if (result == MessageBoxResult.Yes)
				{
					goody.PresenredDocuments.List.Clear();
					PresentedDocumentsItem item = new PresentedDocumentsItem(DataSource.MainObject);
					goody.PresenredDocuments.List.Add(item);
				}
			}
		}

		void tir_gridPresentedDocument_CustomUnboundColumnData(object sender, GridColumnDataEventArgs e)
		{
			// Fills the NumRow column from the row handle plus one, so the first row of the grid
			// shows 1.
			if (e.Column.FieldName == "NumRow" && e.IsGetData)
				e.Value = gridPresentedDocument.GetRowHandleByListIndex(e.ListSourceRowIndex) + 1;
		}

		void itemPastCopy_Click(object sender, RoutedEventArgs e)
		{
			MenuItem menuItem = (MenuItem)sender;
			// Only the item named itempast_2 pastes. The buffer holds a reference to a row, not a
			// snapshot, so Assign copies the row's values as they are at paste time.
			if (menuItem.Name == "itempast_2")
			{
				if (PrecededDocument_bufer == null)
					return;
				PresentedDocumentsItem item = new PresentedDocumentsItem(PrecededDocument_bufer.MainObject);
				item.Assign(PrecededDocument_bufer);
				((System.ComponentModel.BindingList<PresentedDocumentsItem>)gridPresentedDocument.ItemsSource).Add(item);
				// The buffer is cleared after a paste, so each copy can be pasted once and the
				// refresh below disables paste again.
				PrecededDocument_bufer = null;
			}
			RefreshContextMenuForGrid();
		}

		void itemCopy_Click(object sender, RoutedEventArgs e)
		{
			MenuItem menuItem = (MenuItem)sender;
			// Stores the focused row itself in the buffer, and the refresh enables paste.
			if (menuItem.Name == "itemCopy_2" && gridPresentedDocument.View.FocusedRow != null)
				PrecededDocument_bufer = (PresentedDocumentsItem)gridPresentedDocument.View.FocusedRow;
			RefreshContextMenuForGrid();
		}

		void itemCopyAll_Click(object sender, RoutedEventArgs e)
		{
			MenuItem menuItem = (MenuItem)sender;
			if (menuItem.Name == "itemCopyAll_2" && gridPresentedDocument.View.FocusedRow != null)
			{
				PresentedDocumentsItem Item = (PresentedDocumentsItem)gridPresentedDocument.View.FocusedRow;
				// Hands the focused row and the current shipment and goods indexes to the
				// document's DocumentItemForAll.
				DataSource.DocumentItemForAll(Item, ShipmentIndex, GoodyIndex);
			}
			RefreshContextMenuForGrid();
		}

		private void RefreshContextMenuForGrid()
		{
			// Paste is enabled exactly while a row is buffered.
			itempast_2.IsEnabled = PrecededDocument_bufer != null;
		}

		private void bSort_click(object sender, RoutedEventArgs e)
		{
			if (ExpresDTGoods == null)
				return;
			// Sorted into a separate list first, because the source list is cleared next.
			// Re-adding into the same list object keeps the goods item's reference and the grid
			// binding on that instance.
			var _take = ExpresDTGoods.PresenredDocuments.List.OrderBy(s => s.PrPresentedDocumentModeCode).ToList();
			ExpresDTGoods.PresenredDocuments.List.Clear();
			foreach (var item in _take)
				ExpresDTGoods.PresenredDocuments.List.Add(item);
			gridPresentedDocument.ItemsSource = ExpresDTGoods.PresenredDocuments.List;

		}

		private void MenuItemDeleteDocsAllGoods_Click(object sender, RoutedEventArgs e)
		{
			// The confirmation is asked even for an empty selection, which then removes nothing.
			if (viewPresentedDocument.SelectedRows == null)
				return;
			var result =
				MessageBox.Show("Удалить выбранные документы со всех товаров?",
					"Продолжить?", MessageBoxButton.YesNo, MessageBoxImage.Question);
			if (result != MessageBoxResult.Yes) return;
			// The selection is copied before any removal, because the selected rows belong to the
			// current goods list, which the loop changes.
			var selectedRows = viewPresentedDocument.SelectedRows.ToList();
			ShipmentInfo shipment = GetShipment(ShipmentIndex);
			foreach (var goods in shipment.Goods)
			{
				// Walks backwards so RemoveAt does not shift the rows still to be checked. The
				// loop covers every goods item of the current shipment only.
				for (int i = goods.PresenredDocuments.List.Count - 1; i >= 0; i--)
				{
					foreach (PresentedDocumentsItem item in selectedRows)
					{
						// Rows match on mode code, number and date together, not by reference, so
						// equal copies in other goods items are also removed.
						if (item.PrPresentedDocumentModeCode == goods.PresenredDocuments.List[i].PrPresentedDocumentModeCode &&
						    item.PrDocumentNumber == goods.PresenredDocuments.List[i].PrDocumentNumber &&
						    item.PrDocumentDate == goods.PresenredDocuments.List[i].PrDocumentDate)
						{
							goods.PresenredDocuments.List.RemoveAt(i);
							// Stops after the first match, so each row index is removed at most
							// once.
							break;
						}
					}
				}
			}
		}

		private void EGoodsTNVEDCode_OnLostFocus(object sender, RoutedEventArgs e)
		{
			// An empty code is not looked up.
			if (string.IsNullOrEmpty(eGoodsTNVEDCode.Text))
				return;
			bool chk = false; // добавить или нет признак проверки
			if (!chk)
			{
				Mouse.SetCursor(Cursors.AppStarting);
				DateTime doc_date = GTDService.GetDocumentDate(DataSource);
				BaseDictionary spr = BrokerDataClasses.AppData.Dictionarys.GetDictionary(7, doc_date);
				// The dictionary must be a sprTnved for this cast to succeed. When the typed code
				// has no record, the TNVED window opens for the current goods so a valid code can
				// be chosen.
				sprTnvedTree node = (spr as sprTnved).GetTnvedRecByCode(eGoodsTNVEDCode.Text, false);
				if (node == null)
				{
					BaseDictWindow fdlg = spr.NewWindow();
					ExpresDTGoods goody = GetGoody(fGoodyIndex);
					spr.ExecWindowed(goody, fdlg, false);
				}
				// Restores the arrow cursor after the lookup and any dialog.
				Mouse.SetCursor(Cursors.Arrow);
			}
		}

		/// <summary>
		/// Fills the country of the consignee's identity card, which Resiver_docs_countrycode
		/// shows; the next handler does the same for the consignor.
		/// </summary>
		private void linkConsignee_2_CountryCode_Click(object sender, RoutedEventArgs e)
		{
			ShipmentInfo data = GetShipment(ShipmentIndex);
			DateTime doc_date = GTDService.GetDocumentDate(DataSource);
			BrokerDataClasses.AppData.Dictionarys.GetDictionary(1, doc_date).Exec(data.Consignee.IdentityCard.Country, null);
		}

		private void linkConsignorCountry_2_Code_Click(object sender, RoutedEventArgs e)
		{
			ShipmentInfo data = GetShipment(ShipmentIndex);
			DateTime doc_date = GTDService.GetDocumentDate(DataSource);
			BrokerDataClasses.AppData.Dictionarys.GetDictionary(1, doc_date).Exec(data.Consignor.IdentityCard.Country, null);
		}

		private void eSelectedShipment_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
		{
			if (DataSource == null)
				return;
			// Non-numeric text is ignored. Range is not checked here, so out-of-range numbers are
			// left to eSelectedShipment_Validate.
			if (e.NewValue != null)
			{
				string s = Convert.ToString(e.NewValue);
				int num;
				if (int.TryParse(s, out num))
					ShipmentIndex = num - 1;
			}
		}

		private void eSelectedShipment_Validate(object sender, DevExpress.Xpf.Editors.ValidationEventArgs e)
		{
			if (DataSource == null)
				return;
			if (e.Value != null)
			{
				string s = Convert.ToString(e.Value);
				if (s != null && s != "")
				{
					int num;
					// Accepts 1..Count. With three shipments, 1 to 3 are valid and 0 or 4 get the
					// error below.
					if (int.TryParse(s, out num) && num > 0 && num < DataSource.ShipmentInfo.Count + 1)
					{
						e.IsValid = true;
						return;
					}
				}
			}
			e.ErrorContent =
				"Номер партии должен быть числовым и не может выходить за пределы от 1 до " + DataSource.ShipmentInfo.Count;
			e.IsValid = false;
		}

		private void eGoodyNum_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
		{
			if (DataSource == null)
				return;
			if (e.NewValue != null)
			{
				string s = Convert.ToString(e.NewValue);
				int num;
				// Converts the one-based number typed by the user to GoodyIndex, whose setter
				// clamps only negatives.
				if (int.TryParse(s, out num))
					GoodyIndex = num - 1;
			}
		}

		private void eGoodyNum_Validate(object sender, DevExpress.Xpf.Editors.ValidationEventArgs e)
		{
			if (DataSource == null)
				return;
			if (e.Value != null)
			{
				string s = Convert.ToString(e.Value);
				if (s != null && s != "")
				{
					int num;
					// Accepts 1 to the goods count of the current shipment.
					if (int.TryParse(s, out num) && num > 0 && num < DataSource.ShipmentInfo[ShipmentIndex].Goods.Count + 1)
					{
						e.IsValid = true;
						return;
					}
				}
			}
			e.ErrorContent =
				"Номер товара должен быть числовым и не может выходить за пределы от 1 до " + DataSource.GoodsQuantity;
			e.IsValid = false;
		}
	}
}
