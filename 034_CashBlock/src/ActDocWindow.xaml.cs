/*
 * Edits a BrokerDataClasses.CashBlock.ActDoc in WPF. Assigning DataSource binds DevExpress editors
 * and check boxes two-way to the document and to its Buyer, Consignee, Consignor, Supplier,
 * TengeAccount and Reciever sub-objects, and points ServicesGrid at its Services list. The ePrices
 * combo is filled from dictionary 52's parent list (dictionary 51) and loads matching service
 * records into PricesGrid. Add (button or double-click) copies the focused PricesGrid record into
 * Services unless a row with that ID is already there. Delete always leaves at least one row
 * behind. The add, delete and link handlers all read DataSource, so it must be set before they
 * run.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Broker;
using DevExpress.Xpf.Grid;

namespace CashBlock
{
	/// <summary>
	/// Логика взаимодействия для ActDocWindow.xaml
	/// </summary>
	public partial class ActDocWindow : UserControl
	{
	
	
	
	#region Business object

	/// <summary>
	/// Registers DataSource with a change callback, so every new ActDoc assigned through the
	/// property re-runs DataSourceChanged and rebinds the whole form.
	/// </summary>
	public static readonly DependencyProperty DataSourceProperty = DependencyProperty.Register("DataSource", typeof(BrokerDataClasses.CashBlock.ActDoc), typeof(ActDocWindow), new PropertyMetadata(DataSourceChanged));
	
	public BrokerDataClasses.CashBlock.ActDoc DataSource
	{
		get { return GetValue(DataSourceProperty) as BrokerDataClasses.CashBlock.ActDoc; }
		set { SetValue(DataSourceProperty, value); }
	}
	
	/// <summary>
	/// Rebuilds every binding for the new ActDoc. Each Binding gets a fixed Source object, such as
	/// item.Buyer or item.Supplier.TengeAccount, taken at this moment. Replacing a sub-object on
	/// the same ActDoc therefore leaves the editors bound to the old instance, and only a new
	/// DataSource assignment retargets them. SetBinding replaces any earlier binding on the same
	/// property, so repeated assignments do not pile up bindings.
	/// </summary>
	private static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
	{
		ActDocWindow obj = (ActDocWindow)sender;
		BrokerDataClasses.CashBlock.ActDoc item = (BrokerDataClasses.CashBlock.ActDoc)e.NewValue;		
		
		// Bindings
		obj.eNumID.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, new System.Windows.Data.Binding("NumID") { Source = item,Mode = System.Windows.Data.BindingMode.TwoWay});
		obj.ePettyCashReceipt.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, new System.Windows.Data.Binding("PettyCashReceipt") { Source = item,Mode = System.Windows.Data.BindingMode.TwoWay});
		obj.eActDate.SetBinding(DevExpress.Xpf.Editors.DateEdit.EditValueProperty, new System.Windows.Data.Binding("ActDate") { Source = item,Mode = System.Windows.Data.BindingMode.TwoWay});
		obj.eDeliveryContract_num.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, new System.Windows.Data.Binding("DeliveryContract_NUM") { Source = item,Mode = System.Windows.Data.BindingMode.TwoWay});
		obj.eDeliveryContract_Date.SetBinding(DevExpress.Xpf.Editors.DateEdit.EditValueProperty, new System.Windows.Data.Binding("DeliveryContract_DATE") { Source = item,Mode = System.Windows.Data.BindingMode.TwoWay});
		obj.chkIsReport.SetBinding(System.Windows.Controls.CheckBox.IsCheckedProperty, new System.Windows.Data.Binding("IsReport") { Source = item,Mode = System.Windows.Data.BindingMode.TwoWay});
		obj.eContractPaymentType.SetBinding(DevExpress.Xpf.Editors.ComboBoxEdit.EditValueProperty, new System.Windows.Data.Binding("ContractPaymentType") { Source = item,Mode = System.Windows.Data.BindingMode.TwoWay});
		obj.eDestination.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, new System.Windows.Data.Binding("Destination") { Source = item,Mode = System.Windows.Data.BindingMode.TwoWay});
		obj.eDeliveryProcuracyNo.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, new System.Windows.Data.Binding("DeliveryProcuracyNo") { Source = item,Mode = System.Windows.Data.BindingMode.TwoWay});
		obj.eDeliveryProcuracyDate.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, new System.Windows.Data.Binding("DeliveryProcuracyDate") { Source = item,Mode = System.Windows.Data.BindingMode.TwoWay});
		obj.eDeliveryMethod.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, new System.Windows.Data.Binding("DeliveryMethod") { Source = item,Mode = System.Windows.Data.BindingMode.TwoWay});
		obj.eConsignmentNo.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, new System.Windows.Data.Binding("ConsignmentNo") { Source = item,Mode = System.Windows.Data.BindingMode.TwoWay});
		obj.eConsignmentDate.SetBinding(DevExpress.Xpf.Editors.DateEdit.EditValueProperty, new System.Windows.Data.Binding("ConsignmentDate") { Source = item,Mode = System.Windows.Data.BindingMode.TwoWay});
		obj.eDocumentNo.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, new System.Windows.Data.Binding("DocumentNo") { Source = item,Mode = System.Windows.Data.BindingMode.TwoWay});

		// From here the sources are nested objects. Buyer and its TengeAccount are read once, so
		// they must already exist on the ActDoc when it is assigned.
		obj.eBuyerName.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, new System.Windows.Data.Binding("OrganizationName") { Source = item.Buyer,Mode = System.Windows.Data.BindingMode.TwoWay});
		obj.eBuyerBIN.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, new System.Windows.Data.Binding("BIN") { Source = item.Buyer,Mode = System.Windows.Data.BindingMode.TwoWay});
		obj.eBuyerRNN.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, new System.Windows.Data.Binding("RNN") { Source = item.Buyer,Mode = System.Windows.Data.BindingMode.TwoWay});
		obj.eBuyerAddress.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, new System.Windows.Data.Binding("Address") { Source = item.Buyer,Mode = System.Windows.Data.BindingMode.TwoWay});
		obj.eBuyerAgent.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, new System.Windows.Data.Binding("AgentName") { Source = item.Buyer,Mode = System.Windows.Data.BindingMode.TwoWay});
		obj.eFIOIspolnitel.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, new System.Windows.Data.Binding("FIOIspolnitel") { Source = item.Buyer,Mode = System.Windows.Data.BindingMode.TwoWay});
		obj.eBuyerTengeAccount.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, new System.Windows.Data.Binding("Account") { Source = item.Buyer.TengeAccount,Mode = System.Windows.Data.BindingMode.TwoWay});
		obj.eBuyerTengeBIK.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, new System.Windows.Data.Binding("BIK") { Source = item.Buyer.TengeAccount,Mode = System.Windows.Data.BindingMode.TwoWay});
		obj.eBuyerTengeBank.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, new System.Windows.Data.Binding("BankName") { Source = item.Buyer.TengeAccount,Mode = System.Windows.Data.BindingMode.TwoWay});
		
		// Consignee and Consignor both expose INN, and it is bound into the editors named ...RNN.
		obj.eConsigneeRNN.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, new System.Windows.Data.Binding("INN") { Source = item.Consignee,Mode = System.Windows.Data.BindingMode.TwoWay});
		obj.eConsigneeName.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, new System.Windows.Data.Binding("OrganizationName") { Source = item.Consignee,Mode = System.Windows.Data.BindingMode.TwoWay});
		obj.eConsigneeAddress.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, new System.Windows.Data.Binding("Address") { Source = item.Consignee,Mode = System.Windows.Data.BindingMode.TwoWay});
		
		obj.eConsignorRNN.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, new System.Windows.Data.Binding("INN") { Source = item.Consignor,Mode = System.Windows.Data.BindingMode.TwoWay});
		obj.eConsignorName.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, new System.Windows.Data.Binding("OrganizationName") { Source = item.Consignor,Mode = System.Windows.Data.BindingMode.TwoWay});
		obj.eConsignorAddress.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, new System.Windows.Data.Binding("Address") { Source = item.Consignor,Mode = System.Windows.Data.BindingMode.TwoWay});

		obj.eSupplierName.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, new System.Windows.Data.Binding("OrganizationName") { Source = item.Supplier,Mode = System.Windows.Data.BindingMode.TwoWay});
		obj.eSupplierKBe.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, new System.Windows.Data.Binding("KBe") { Source = item.Supplier,Mode = System.Windows.Data.BindingMode.TwoWay});
		obj.eSupplierRNN.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, new System.Windows.Data.Binding("RNN") { Source = item.Supplier,Mode = System.Windows.Data.BindingMode.TwoWay});
		obj.eSupplierBIN.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, new System.Windows.Data.Binding("BIN") { Source = item.Supplier,Mode = System.Windows.Data.BindingMode.TwoWay});
		obj.eSupplierAddress.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, new System.Windows.Data.Binding("Address") { Source = item.Supplier,Mode = System.Windows.Data.BindingMode.TwoWay});		
		
		obj.eSupplierTengeAccount.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, new System.Windows.Data.Binding("Account") { Source = item.Supplier.TengeAccount,Mode = System.Windows.Data.BindingMode.TwoWay});		
		obj.eSupplierTengeBank.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, new System.Windows.Data.Binding("BankName") { Source = item.Supplier.TengeAccount,Mode = System.Windows.Data.BindingMode.TwoWay});
		obj.eSupplierTengeBIK.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, new System.Windows.Data.Binding("BIK") { Source = item.Supplier.TengeAccount,Mode = System.Windows.Data.BindingMode.TwoWay});		
		
		obj.eSupplierChief.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, new System.Windows.Data.Binding("Chief") { Source = item.Supplier,Mode = System.Windows.Data.BindingMode.TwoWay});		
		obj.eSupplierAccountant.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, new System.Windows.Data.Binding("Accountant") { Source = item.Supplier,Mode = System.Windows.Data.BindingMode.TwoWay});		
		obj.eSupplierAgent.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, new System.Windows.Data.Binding("AgentName") { Source = item.Supplier,Mode = System.Windows.Data.BindingMode.TwoWay});		
		obj.eSupplierAgentPost.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, new System.Windows.Data.Binding("AgentPost") { Source = item.Supplier,Mode = System.Windows.Data.BindingMode.TwoWay});		
		
		obj.ePaymentPurpose.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, new System.Windows.Data.Binding("PaymentPurpose") { Source = item,Mode = System.Windows.Data.BindingMode.TwoWay});		
		obj.eDiscount.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, new System.Windows.Data.Binding("Discount") { Source = item,Mode = System.Windows.Data.BindingMode.TwoWay});
		obj.eCurrencyRate.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, new System.Windows.Data.Binding("CurrencyRate") { Source = item,Mode = System.Windows.Data.BindingMode.TwoWay});
		
		obj.ePositionIspolnitel.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, new System.Windows.Data.Binding("PositionIspolnitel") { Source = item.Buyer,Mode = System.Windows.Data.BindingMode.TwoWay});
		obj.ePositionByuer.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, new System.Windows.Data.Binding("PositionBuyer") { Source = item.Buyer,Mode = System.Windows.Data.BindingMode.TwoWay});
		obj.eActsDateDone.SetBinding(DevExpress.Xpf.Editors.DateEdit.EditValueProperty, new System.Windows.Data.Binding("ActsDateDone") { Source = item,Mode = System.Windows.Data.BindingMode.TwoWay});
		obj.eSignedDateDone.SetBinding(DevExpress.Xpf.Editors.DateEdit.EditValueProperty, new System.Windows.Data.Binding("SignedDateDone") { Source = item,Mode = System.Windows.Data.BindingMode.TwoWay});
		// The grid shows the ActDoc's own Services collection rather than a copy, so rows that
		// bAdd_Click and bDelete_Click add to or remove from DataSource.Services are the rows
		// behind this grid.
		obj.ServicesGrid.ItemsSource = (item as BrokerDataClasses.CashBlock.ActDoc).Services;

		// Focuses the last service row. An empty list is skipped because indexing Count - 1 would
		// be -1.
		if (item.Services.Count > 0)
		{
			obj.ServicesView.FocusedRow = item.Services[item.Services.Count - 1];
		}

		// The ten check boxes cA through cJ map one-to-one onto properties A through J of
		// item.Reciever.
		obj.cA.SetBinding(CheckBox.IsCheckedProperty, new System.Windows.Data.Binding("A") { Source = item.Reciever, Mode = System.Windows.Data.BindingMode.TwoWay });
		obj.cB.SetBinding(CheckBox.IsCheckedProperty, new System.Windows.Data.Binding("B") { Source = item.Reciever, Mode = System.Windows.Data.BindingMode.TwoWay });
		obj.cC.SetBinding(CheckBox.IsCheckedProperty, new System.Windows.Data.Binding("C") { Source = item.Reciever, Mode = System.Windows.Data.BindingMode.TwoWay });
		obj.cD.SetBinding(CheckBox.IsCheckedProperty, new System.Windows.Data.Binding("D") { Source = item.Reciever, Mode = System.Windows.Data.BindingMode.TwoWay });
		obj.cE.SetBinding(CheckBox.IsCheckedProperty, new System.Windows.Data.Binding("E") { Source = item.Reciever, Mode = System.Windows.Data.BindingMode.TwoWay });
		obj.cF.SetBinding(CheckBox.IsCheckedProperty, new System.Windows.Data.Binding("F") { Source = item.Reciever, Mode = System.Windows.Data.BindingMode.TwoWay });
		obj.cG.SetBinding(CheckBox.IsCheckedProperty, new System.Windows.Data.Binding("G") { Source = item.Reciever, Mode = System.Windows.Data.BindingMode.TwoWay });
		obj.cH.SetBinding(CheckBox.IsCheckedProperty, new System.Windows.Data.Binding("H") { Source = item.Reciever, Mode = System.Windows.Data.BindingMode.TwoWay });
		obj.cI.SetBinding(CheckBox.IsCheckedProperty, new System.Windows.Data.Binding("I") { Source = item.Reciever, Mode = System.Windows.Data.BindingMode.TwoWay });
		obj.cJ.SetBinding(CheckBox.IsCheckedProperty, new System.Windows.Data.Binding("J") { Source = item.Reciever, Mode = System.Windows.Data.BindingMode.TwoWay });
	}
	
	#endregion

	#region Layout
	
	/// <summary>
	/// Backing field for LayerManager. The property stores and returns it with no extra logic.
	/// </summary>
	private Broker.LayerManager fLayerManager;
	public Broker.LayerManager LayerManager
	{
		get { return fLayerManager; }
		set { fLayerManager = value; }
	}
	
	#endregion	
	
	
		/// <summary>
		/// Sets up the editors before any DataSource arrives. NullValue = DateTime.MinValue makes
		/// these date editors treat MinValue as their null value, so a bound MinValue shows as an
		/// empty field. The combo's item list comes from dictionary 51.
		/// </summary>
		public ActDocWindow()
		{
			InitializeComponent();
			eActDate.NullValue = DateTime.MinValue;
			eDeliveryProcuracyDate.NullValue = DateTime.MinValue;
			eConsignmentDate.NullValue = DateTime.MinValue;

			var list = BrokerDataClasses.AppData.Dictionarys.GetDictionary(51).List;
			ePrices.ItemsSource = list;
		}

		/// <summary>
		/// Fires when the price combo changes. Only an sprPriceRec selection loads anything:
		/// dictionary 52 is fetched for that record's ID, cast to sprService, and its List becomes
		/// PricesGrid's rows. A cleared selection fails the type test, so PricesGrid keeps the rows
		/// it already had.
		/// </summary>
		private void ePrices_SelectedIndexChanged(object sender, RoutedEventArgs e)
		{
			if (ePrices.SelectedItem is BrokerDataClasses.Spr.sprPriceRec)
			{
				var priceRec = (BrokerDataClasses.Spr.sprPriceRec)ePrices.SelectedItem;
				var service =
					(BrokerDataClasses.Spr.sprService)
					BrokerDataClasses.AppData.Dictionarys.GetDictionary(52, priceRec.ID);
				PricesGrid.ItemsSource = service.List;
			}
		}

		/// <summary>
		/// Copies the focused PricesGrid record into DataSource.Services. skip starts true, meaning
		/// "add", and i marks whether the lone placeholder row at index 0 is reused (0) or a new
		/// row is appended (-1). Example: with Services [A, B], picking B finds a matching ID, sets
		/// skip false and changes nothing, while picking C appends a new ActService assigned from
		/// C.
		/// </summary>
		private void bAdd_Click(object sender, RoutedEventArgs e)
		{
			var priceRecord = PricesGrid.GetFocusedRow() as BrokerDataClasses.Spr.sprServiceRec;
			if (priceRecord != null)
			{
				bool skip  = true;
				int i = -1;

				// A single row flagged IsEmpty is treated as a placeholder. It is overwritten in
				// place, with no duplicate check, instead of being kept with the new service added
				// after it.
				if (DataSource.Services.Count == 1 && DataSource.Services[0].IsEmpty)
				{
					i = 0;
				}
				else
				{
					// Linear scan for an existing row with the same ID. Only the first match
					// matters, so the loop stops there.
					for (var index = 0; index < DataSource.Services.Count; index++)
					{
						var rec = DataSource.Services[index];
						if (rec.ID.Equals(priceRecord.ID))
						{
							skip = false;
							break;
						}
					}	
				}

				
				if (skip)
				{
					if(i==-1)
					{
						// New rows get DataSource as their owner through the constructor before
						// Assign copies the price record's values in.
						var actService = new BrokerDataClasses.CashBlock.ActService(DataSource);
						actService.Assign(priceRecord);
						DataSource.Services.Add(actService);
					}
					else
					{
						DataSource.Services[0].Assign(priceRecord);
					}
				}
			}
		}

		/// <summary>
		/// Removes the focused service after a Yes/No confirmation, or shows a notice when no
		/// ActService row is focused.
		/// </summary>
		private void bDelete_Click(object sender, RoutedEventArgs e)
		{
			var rec = ServicesGrid.GetFocusedRow() as BrokerDataClasses.CashBlock.ActService;
			if (rec == null)
			{
				MessageBox.Show("Выберите запись для удаления!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
			}
			else
			{
				MessageBoxResult result = MessageBox.Show("Вы действительно хотите удалить выбранную запись?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
				if (result == MessageBoxResult.Yes)
				{
					DataSource.Services.Remove(rec);
					// When the last row is removed, a fresh ActService is added so Services is
					// never left empty. The indexing on the next line relies on this, and
					// bAdd_Click can then fill that row in place if its IsEmpty is set.
					if (DataSource.Services.Count == 0)
					{
						DataSource.Services.Add(new BrokerDataClasses.CashBlock.ActService(DataSource));
					}
					// Moves focus to the last remaining row, which is the newly added blank row
					// when the list was emptied.
					ServicesView.FocusedRow = DataSource.Services[DataSource.Services.Count - 1];
				}
			}
		}

		/// <summary>
		/// Supplies the text of an unbound PricesGrid column from the row's Cost and NDSTenge
		/// fields. Only the read side (IsGetData) is handled, so the column cannot write back. For
		/// example, Cost 1500 with NDSTenge true gives "1500.00 теңге" (the decimal mark follows
		/// the current culture), and with NDSTenge false the suffix is "у.е.".
		/// </summary>
		private void PricesGrid_CustomUnboundColumnData(object sender, GridColumnDataEventArgs e)
		{
			if (e.IsGetData)
			{
				var cost = Convert.ToDecimal(e.GetListSourceFieldValue("Cost"));
				var ndsTenge = Convert.ToBoolean(e.GetListSourceFieldValue("NDSTenge"));
				if (ndsTenge)
				{
					e.Value = string.Format("{0:0.00} теңге", cost);
				}
				else
				{
					e.Value = string.Format("{0:0.00} у.е.", cost);
				}
			}
		}

		/// <summary>
		/// Looks up the record matching DataSource.Buyer in dictionary 20 and passes both to that
		/// dictionary's Exec. The as-cast yields null when the record found is not an
		/// sprParticipantsVEDRec, and Exec then receives null for it. linkConsignee_Click and
		/// linkConsignor_Click follow the same steps for their own objects.
		/// </summary>
		private void linkBuyer_Click(object sender, RoutedEventArgs e)
		{
			object objectKeyValue = DataSource.Buyer;
			var rec =
				BrokerDataClasses.AppData.Dictionarys.GetDictionary(20).GetDictionaryRecord(objectKeyValue) as
				BrokerDataClasses.Spr.sprParticipantsVEDRec;
			var dict =
				BrokerDataClasses.AppData.Dictionarys.GetDictionary(20);
			dict.Exec(DataSource.Buyer, rec);
		}

		/// <summary>
		/// Double-clicking a price row reuses the add logic. The null sender and args are harmless
		/// because bAdd_Click never reads them.
		/// </summary>
		private void PricesGrid_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			bAdd_Click(null, null);
		}

		private void linkConsignee_Click(object sender, RoutedEventArgs e)
		{
			object objectKeyValue = DataSource.Consignee;
			var rec =
				BrokerDataClasses.AppData.Dictionarys.GetDictionary(20).GetDictionaryRecord(objectKeyValue) as
				BrokerDataClasses.Spr.sprParticipantsVEDRec;
			var dict =
				BrokerDataClasses.AppData.Dictionarys.GetDictionary(20);
			dict.Exec(DataSource.Consignee, rec);
		}

		private void linkConsignor_Click(object sender, RoutedEventArgs e)
		{
			object objectKeyValue = DataSource.Consignor;
			var rec =
				BrokerDataClasses.AppData.Dictionarys.GetDictionary(20).GetDictionaryRecord(objectKeyValue) as
				BrokerDataClasses.Spr.sprParticipantsVEDRec;
			var dict =
				BrokerDataClasses.AppData.Dictionarys.GetDictionary(20);
			dict.Exec(DataSource.Consignor, rec);
		}

		/// <summary>
		/// Passes the whole ActDoc, with no record, to dictionary 51's Exec. linkTransport_Click
		/// does the same with dictionary 13.
		/// </summary>
		private void linkService_Click(object sender, RoutedEventArgs e)
		{
              BrokerDataClasses.AppData.Dictionarys.GetDictionary(51).Exec(DataSource,null);
		}

		/// <summary>
		/// The bank links hand an account object (Supplier.TengeAccount, Supplier.CurrencyAccount
		/// or Buyer.TengeAccount) to dictionary 18's Exec, with no record.
		/// </summary>
		private void linkSupplierTengeBank_Click(object sender, RoutedEventArgs e)
		{
			BrokerDataClasses.AppData.Dictionarys.GetDictionary(18).Exec(DataSource.Supplier.TengeAccount,null);
		}

		private void linkSupplierValutaBank_Click(object sender, RoutedEventArgs e)
		{
			BrokerDataClasses.AppData.Dictionarys.GetDictionary(18).Exec(DataSource.Supplier.CurrencyAccount,null);
		}

		private void linkBuyerTengeBank_Click(object sender, RoutedEventArgs e)
		{
			BrokerDataClasses.AppData.Dictionarys.GetDictionary(18).Exec(DataSource.Buyer.TengeAccount,null);	
		}

		/// <summary>
		/// On load, selects the price entry whose ID equals the fixed Guid below. The foreach casts
		/// every list item to sprPriceRec. If no ID matches, the combo keeps its current selection.
		/// </summary>
		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			var list = BrokerDataClasses.AppData.Dictionarys.GetDictionary(51).List;
			var gId = Guid.Parse("{673ED1A5-D53E-4C99-B472-F7C7B4D349FD}");
			foreach (BrokerDataClasses.Spr.sprPriceRec item in list)
			{
				if (item.ID.Equals(gId))
				{
					ePrices.SelectedItem = item;
					break;
				}
					
			}
		}

		/// <summary>
		/// Runs in the preview phase so Backspace or Delete clears the combo's EditValue before the
		/// editor handles the key. The event is not marked handled, so the key still reaches the
		/// editor afterwards.
		/// </summary>
		private void EPrices_OnPreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
		{
			if (e.Key == System.Windows.Input.Key.Back || e.Key == System.Windows.Input.Key.Delete)
			{
				(sender as DevExpress.Xpf.Editors.ComboBoxEdit).EditValue = null;
			}
		}

		private void linkTransport_Click(object sender, RoutedEventArgs e)
		{
			BrokerDataClasses.AppData.Dictionarys.GetDictionary(13).Exec(DataSource,null);
		}
	}
}
