/*
 * Edits the DTSCurrencyPayment list of one DTSout_CUType in a grid window. The constructor binds
 * the grid to that list and fills the goods-number and position-number choices for the given
 * DTSEditListType. It also subscribes to ListChanged so the detail editors are enabled only while
 * the list has rows. Add, delete and delete-all change the shared list directly, with a
 * confirmation before each deletion. The currency code of the focused row is picked from the
 * currency dictionary for the document date, opened by F2, a double click or the editor's default
 * button.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BrokerDataClasses;
using BrokerDataClasses.DTS2;
using BrokerDataClasses.Service;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using Sector.Core;

namespace Broker.DTS2
{
	/// <summary>
	/// Interaction logic for DTSCurrencyPaymentWindow.xaml
	/// </summary>
	public partial class DTSCurrencyPaymentWindow : Window
	{
		/// <summary>
		/// This is the document whose DTSCurrencyPayment list the grid shows and the buttons
		/// change, so all handlers work on this same object.
		/// </summary>
		private readonly DTSout_CUType fData;


		public DTSCurrencyPaymentWindow(DTSout_CUType data, DTSEditListType listType)
		{
			fData = data;
			InitializeComponent();

			grid.ItemsSource = data.DTSCurrencyPayment;
			ePositionsNumber.ItemsSource = GetPositionNumbers(listType);
			eGoodsNum.ItemsSource = GetGoodsNumbers(data, listType);

			data.DTSCurrencyPayment.ListChanged += DTSCurrencyPayment_ListChanged;
			// The handler is called once with null arguments to set the starting enabled state,
			// since ListChanged only fires on later changes and the handler ignores its arguments.
			DTSCurrencyPayment_ListChanged(null, null);
		}


		private void DTSCurrencyPayment_ListChanged(object sender, ListChangedEventArgs e)
		{
			if (fData.DTSCurrencyPayment.Count > 0)
			{
				eGoodsNum.IsEnabled = true;
				ePositionsNumber.IsEnabled = true;
				eCurrencyCode.IsEnabled = true;
				eCurrencyRate.IsEnabled = true;
				eCurrencyAmount.IsEnabled = true;
			}
			else
			{
				eGoodsNum.IsEnabled = false;
				ePositionsNumber.IsEnabled = false;
				eCurrencyCode.IsEnabled = false;
				eCurrencyRate.IsEnabled = false;
				eCurrencyAmount.IsEnabled = false;
			}
		}


		private void bAdd_Click(object sender, RoutedEventArgs e)
		{
			// These casts rely on the BindingList sources set in the constructor.
			BindingList<int> gnumList = ((BindingList<int>)eGoodsNum.ItemsSource);
			BindingList<string> posList = ((BindingList<string>)ePositionsNumber.ItemsSource);
			DTSCurrencyPaymentType curPay = new DTSCurrencyPaymentType(fData);
			// When a source list is empty, the new row keeps its own default for that field.
			if (gnumList.Count > 0 ) { curPay.GoodsNum = gnumList[0]; }
			if (posList.Count > 0) { curPay.PositionsNumber = posList[0]; }
			fData.DTSCurrencyPayment.Add(curPay);
			// The new row is focused before keyboard focus moves to eGoodsNum, so entry starts on
			// that row.
			view.FocusedRow = curPay;
			eGoodsNum.Focus();
		}


		private void bDelete_Click(object sender, RoutedEventArgs e)
		{
			DTSCurrencyPaymentType rowData = (grid.GetFocusedRow() as DTSCurrencyPaymentType);
			if (rowData != null)
			{
				if (MessageBox.Show("Вы действительно хотите удалить выбранную запись?", "Внмиание!", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
				{
					fData.DTSCurrencyPayment.Remove(rowData);
					// After a removal, focus moves to the first remaining row; when none remain,
					// ListChanged disables the editors.
					if (fData.DTSCurrencyPayment.Count > 0) { view.FocusedRow = fData.DTSCurrencyPayment[0]; }
				}
			}
		}


		private void bDeleteAll_Click(object sender, RoutedEventArgs e)
		{
			if (MessageBox.Show("Вы действительно хотите удалить все записи?", "Внмиание!", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
			{
				fData.DTSCurrencyPayment.Clear();
			}
		}


		private void KeyDown(object sender, KeyEventArgs e)
		{
			// Enter moves focus to the next control, and the key is marked handled so nothing else
			// processes it.
			if (e.Key == Key.Return)
			{
				((UIElement)e.OriginalSource).MoveFocus(new TraversalRequest(System.Windows.Input.FocusNavigationDirection.Next));
				e.Handled = true;
				return;
			}

			// F2 opens the currency dictionary only while the event comes from eCurrencyCode.
			if ((e.Key == Key.F2) && (sender == eCurrencyCode))
			{
				eCurrencyCode_DefaultButtonClick(null, null);
				e.Handled = true;
				return;
			}
		}


		private void eCurrencyCode_DefaultButtonClick(object sender, RoutedEventArgs e)
		{
			DTSCurrencyPaymentType rowData = (grid.GetFocusedRow() as DTSCurrencyPaymentType);
			if (rowData != null)
			{
				// The Currency is seeded with the row's current code and passed to Exec; whatever
				// Code it holds afterwards is written back to the row.
				Currency data = new Currency(null);
				data.fCode = rowData.CurrencyCode;
				// The document date is passed to GetDictionary, which selects the currency
				// dictionary for that date.
				DateTime docDate = GTDService.GetDocumentDate(fData);
				AppData.Dictionarys.GetDictionary((int)DataType.DC_Currency, docDate).Exec(data, null);
				rowData.CurrencyCode = data.Code;
			}
		}


		private void eCurrencyCode_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			eCurrencyCode_DefaultButtonClick(null, null);
		}


		public BindingList<int> GetGoodsNumbers(DTSout_CUType data, DTSEditListType listType)
		{
			BindingList<int> res = new BindingList<int>();
			// The filters use the same method-code rules as DTSBoldConverter, but DTS6_1 accepts
			// only code "6" with base "1", not plain "1". For example, a row with code "6" and
			// base "4" is added for DTS46. A repeated GTDGoodsNumber is added again, and any other
			// list type gives an empty list.
			foreach (GoodsCustomsCostType gccRow in data.DTSout_CUGoodsCustomsCost)
			{
				switch (listType)
				{
					case DTSEditListType.DTS236:
						if ((gccRow.MethodNumberCode == "2") || (gccRow.MethodNumberCode == "3") || ((gccRow.MethodNumberCode == "6") && ((gccRow.BaseMethodNumberCode == "2") || (gccRow.BaseMethodNumberCode == "3"))))
						{
							res.Add(gccRow.GTDGoodsNumber);
						}
						break;
						
					case DTSEditListType.DTS46:
						if ((gccRow.MethodNumberCode == "4") || ((gccRow.MethodNumberCode == "6") && (gccRow.BaseMethodNumberCode == "4")))
						{
							res.Add(gccRow.GTDGoodsNumber);
						}
						break;

					case DTSEditListType.DTS56:
						if ((gccRow.MethodNumberCode == "5") || ((gccRow.MethodNumberCode == "6") && (gccRow.BaseMethodNumberCode == "5")))
						{
							res.Add(gccRow.GTDGoodsNumber);
						}
						break;

					case DTSEditListType.DTS6_1:
						if ((gccRow.MethodNumberCode == "6") && (gccRow.BaseMethodNumberCode == "1"))
						{
							res.Add(gccRow.GTDGoodsNumber);
						}
						break;

				}				
			}
			return res;
		}


		/// <summary>
		/// Each list type has a fixed set of position labels, and the first label becomes the
		/// default for a row added by bAdd_Click. For example, DTS46 gives "12", "13", "14" and
		/// "15", so new rows start at "12". Any other list type returns an empty list, and
		/// PositionsNumber is then left unset.
		/// </summary>
		public BindingList<string> GetPositionNumbers(DTSEditListType listType)
		{
			BindingList<string> res = new BindingList<string>();
			switch (listType)
			{
				case DTSEditListType.DTS236:
					res.Add("12А");
					res.Add("12Б");
					res.Add("12В");
					res.Add("12Г");
					res.Add("12Д");
					res.Add("14А");
					res.Add("14Б");
					res.Add("14В");
					res.Add("14Г");
					res.Add("14Д");
					break;
					
				case DTSEditListType.DTS46:
					res.Add("12");
					res.Add("13");
					res.Add("14");
					res.Add("15");
					break;
					
				case DTSEditListType.DTS56:
					res.Add("11");
					res.Add("11А");
					res.Add("11Б");
					res.Add("12А");
					res.Add("12Б");
					res.Add("12В");
					res.Add("12Г");
					res.Add("13");
					res.Add("14");
					res.Add("15");
					res.Add("16");
					break;
					
				case DTSEditListType.DTS6_1:
					res.Add("13А");
					res.Add("13Б");
					res.Add("14А");
					res.Add("14Б");
					res.Add("14В");
					res.Add("14Г");
					res.Add("15");
					res.Add("16");
					res.Add("17");
					res.Add("18");
					res.Add("19");
					res.Add("21");
					res.Add("22");
					res.Add("23");
					break;

			}
			return res;
		}
	}
}
