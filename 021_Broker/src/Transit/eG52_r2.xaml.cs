/*
 * Edits a G52_r2 record that lists documents confirming whether a guarantee was provided.
 * SetDataSource loads lookup lists for the record's document date, binds the controls and grid,
 * and shows the panels and columns that match the guarantee flag. Toggling the flag asks for
 * confirmation when the record has data, then clears the documents and starts one fresh row. The
 * focused grid row and the goods multi-select update each other, and each handler detaches the
 * other while it writes. SetDataSource must run before any handler, because they all use _data.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using BrokerDataClasses;
using static BrokerDataClasses.AppData;
using BrokerDataClasses.Service;
using BrokerDataClasses.Spr;
using BrokerDataClasses.Transit;
using CommonControl;
using Core;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Settings;
using DevExpress.Xpf.Grid;
using Sector.Core;

namespace Broker.Transit
{
	public partial class eG52_r2 : UserControl
	{
		#region Поля
		/// <summary>
		/// Record under edit, assigned in SetDataSource and read by every handler.
		/// </summary>
		private G52_r2 _data;
		/// <summary>
		/// Goods of the main object, offered as choices in eGoodsNumbers and matched to a
		/// document's GoodsNumbers by their Number string.
		/// </summary>
		private List<GoodsInfo> _goodsInfo;
		#endregion
		#region Конструкторы и деструкторы
		public eG52_r2()
		{
			InitializeComponent();
		}
		#endregion
		#region Интерфейсы
		/// <summary>
		/// Element meant to get focus first when the editor opens.
		/// </summary>
		public UIElement DefaultElement => chkGuaranteePresent;
		#endregion
		#region Методы
		public void SetDataSource(G52_r2 data)
		{
			_data = data;
			// Goods numbers are turned into strings so they compare directly with the strings
			// stored in a document's GoodsNumbers.
			_goodsInfo = ((TD)_data.MainObject).Goodys.Select(x => new GoodsInfo() { Number = x.GoodyNum.ToString(), Tnved = x.g33_1, Name = x.g31.GoodsGroupDescription.GoodsDescription }).ToList();

			// The document date picks the dictionary version used by every lookup below and by the
			// link handlers.
			DateTime d = GTDService.GetDocumentDate(data);

			sprNoGuaranteeCauses sprNoGuaranteeCauses_1 = (sprNoGuaranteeCauses)AppData.Dictionarys.GetDictionary(DictionaryType.NoGuaranteeCauses, d);
			List<sprNoGuaranteeCausesRec> listNoGuaranteeCause = new List<sprNoGuaranteeCausesRec>();
			// A blank first entry lets the user clear the cause; the currency, payment method and
			// second kind lists follow the same pattern.
			listNoGuaranteeCause.Add(new sprNoGuaranteeCausesRec() { Code = "", Name = "" });
			listNoGuaranteeCause.AddRange((sprNoGuaranteeCauses_1.List as IEnumerable<sprNoGuaranteeCausesRec>).OrderBy(x => x.Code));

			eNoGuaranteeCauseCode.ItemsSource = listNoGuaranteeCause;
			eNoGuaranteeCauseCode.SetBinding(BaseEdit.EditValueProperty, new Binding("NoGuaranteeCauseCode") { Source = data, Mode = BindingMode.TwoWay });

			sprDocumentCode sprDocumentCode1 = (sprDocumentCode)AppData.Dictionarys.GetDictionary(DictionaryType.DocumentCode, d);
			sprDocumentCode1.Parameters = new object[] { ((TD)_data.MainObject).DateCalculate };
			// The guarantee kind list holds only what GetDocsByCodes returns for "07040", checked
			// against the calculation date, and has no blank entry; bAdd_Click presets that same
			// code on guarantee rows.
			List<sprDocumentCodeRec> listDocKindCode = sprDocumentCode1.GetDocsByCodes(new string[] { "07040" });
			eDocKindCode.ItemsSource = listDocKindCode;
			List<sprDocumentCodeRec> listDocKindCode2 = new List<sprDocumentCodeRec>();
			listDocKindCode2.Add(new sprDocumentCodeRec() { Code = "", Name = "" });
			listDocKindCode2.AddRange((sprDocumentCode1.List as IEnumerable<sprDocumentCodeRec>).OrderBy(x => x.Code));
			eDocKindCode2.ItemsSource = listDocKindCode2;

			sprCurrency sprCurrency1 = (sprCurrency)AppData.Dictionarys.GetDictionary(DictionaryType.Currency, d);
			List<sprCurrencyRec> listCurrency = new List<sprCurrencyRec>();
			listCurrency.Add(new sprCurrencyRec() { CodeLat = "", Name = "" });
			// Currencies are ordered by ViewOrder, while the other lists are ordered by Code.
			listCurrency.AddRange((sprCurrency1.List as IEnumerable<sprCurrencyRec>).OrderBy(x => x.ViewOrder));
			eCurrency.ItemsSource = listCurrency;

			sprPaymentGuaranteeMethods sprPaymentGuaranteeMethods_1 = (sprPaymentGuaranteeMethods)AppData.Dictionarys.GetDictionary(DictionaryType.PaymentGuaranteeMethods, d);
			List<sprPaymentGuaranteeMethodsRec> listPaymentGuaranteeMethodCode = new List<sprPaymentGuaranteeMethodsRec>();
			listPaymentGuaranteeMethodCode.Add(new sprPaymentGuaranteeMethodsRec() { Code = "", Name = "" });
			listPaymentGuaranteeMethodCode.AddRange((sprPaymentGuaranteeMethods_1.List as IEnumerable<sprPaymentGuaranteeMethodsRec>).OrderBy(x => x.Code));
			ePaymentGuaranteeMethodCode.ItemsSource = listPaymentGuaranteeMethodCode;
			// The view and checkbox are set before EnableEvents, so the initial IsChecked
			// assignment does not run the toggle handler, which would wipe the documents.
			SetView(data.GuaranteePresent);
			chkGuaranteePresent.IsChecked = data.GuaranteePresent;

			EnableEvents();
			grid.ItemsSource = data.Documents;
			// An empty list gets one row at once, so the grid always has a row to edit.
			if (data.Documents.Count == 0)
				bAdd_Click(this, new RoutedEventArgs());
			// DateTime.MinValue serves as the empty date in the creation date column, as in
			// Date_Loaded.
			clmDocCreationDate.EditSettings = new DateEditSettings() { NullValue = DateTime.MinValue };

			eGoodsNumbers.ItemsSource = _goodsInfo;
		}
		/// <summary>
		/// In guarantee mode the certificate, amount, currency, payment method and goods columns
		/// show; otherwise the cause panel, document id and creation date show. BeginInit and
		/// EndInit batch the column changes.
		/// </summary>
		private void SetView(bool guaranteePresent)
		{
			panleNoGuaranteeCauseCode.Visibility = guaranteePresent ? Visibility.Collapsed : Visibility.Visible;
			panelGuaranteePresent.Visibility = guaranteePresent ? Visibility.Visible : Visibility.Collapsed;
			panelGuaranteeNotPresent.Visibility = guaranteePresent ? Visibility.Collapsed : Visibility.Visible;
			grid.BeginInit();
			clmCertificateStr.Visible = guaranteePresent;
			clmGuanteeAmount.Visible = guaranteePresent;
			clmCurrency.Visible = guaranteePresent;
			clmPaymentGuaranteeMethodCode.Visible = guaranteePresent;
			clmGoodsNumbers.Visible = guaranteePresent;
			clmDocId.Visible = !guaranteePresent;
			clmDocCreationDate.Visible = !guaranteePresent;
			grid.EndInit();
		}
		private void EnableEvents()
		{
			chkGuaranteePresent.Checked += ChkGuaranteePresent_Checked;
			chkGuaranteePresent.Unchecked += ChkGuaranteePresent_Checked;
		}
		/// <summary>
		/// Used to revert the checkbox without re-entering the handler, and on unload so a later
		/// SetDataSource does not subscribe twice.
		/// </summary>
		private void DisableEvents()
		{
			chkGuaranteePresent.Checked -= ChkGuaranteePresent_Checked;
			chkGuaranteePresent.Unchecked -= ChkGuaranteePresent_Checked;
		}
		/// <summary>
		/// Serves both Checked and Unchecked. For example, checking the box on a record with rows
		/// and answering Yes sets GuaranteePresent, clears the cause code, switches the columns,
		/// empties Documents and adds a row with kind "07040".
		/// </summary>
		private void ChkGuaranteePresent_Checked(object sender, RoutedEventArgs e)
		{
			if (!_data.IsEmpty())
				if (MessageBox.Show(WindowHelper.GetWindow(this), "При изменении признака предоставления обеспечения, документы, подтверждающие предоставление/непредоставление обеспечения будут удалены. Продолжить?", "Подтверждение изменения признака предоставления обеспечения", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
				{
					DisableEvents();
					// IsChecked already holds the new state here, so negating it restores the
					// previous one.
					chkGuaranteePresent.IsChecked = !(chkGuaranteePresent.IsChecked == true);
					EnableEvents();
					return;
				}
			// A null IsChecked counts as false.
			_data.GuaranteePresent = chkGuaranteePresent.IsChecked == true;
			if (_data.GuaranteePresent)
				_data.NoGuaranteeCauseCode = null;
			SetView(_data.GuaranteePresent);
			// Documents are cleared before a row is added, so the new row gets the kind code of
			// the new mode.
			_data.Documents.Clear();
			bAdd_Click(this, new RoutedEventArgs());
		}
		#endregion
		#region Обработчики событий
		/// <summary>
		/// Tag must hold the LayerManager; this layer is closed by its Z index.
		/// </summary>
		private void button1_Click(object sender, RoutedEventArgs e)
		{
			(Tag as LayerManager).BackLayer(Panel.GetZIndex(this));
		}
		private void ClassKeyUp(object sender, KeyEventArgs e)
		{
			// Enter refreshes the sender's binding, then moves focus to the next element, acting
			// like Tab.
			if (e.Key == Key.Return)
				if (Keyboard.FocusedElement != null)
				{
					Utils.RefreshBinding(sender);
					((UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
				}
		}
		private void UserControl_Unloaded(object sender, RoutedEventArgs e)
		{
			// Calls ClearEmpty on the record and detaches the checkbox handlers when the control
			// leaves the tree.
			_data.ClearEmpty();
			DisableEvents();
		}
		private void bInstruction_Click(object sender, RoutedEventArgs e)
		{
			string path = FileUtils.GetPath() + @"Instructions\TD.docx";
			// A missing instruction file raises an exception rather than showing a message.
			if (!File.Exists(path))
				throw new Exception(string.Format("Не найден файл \"{0}\".", path));
			Process.Start(new ProcessStartInfo(path));
		}
		private void Date_Loaded(object sender, RoutedEventArgs e)
		{
			((DateEdit)sender).NullValue = DateTime.MinValue;
		}

		private void linkNoGuaranteeCauseCode_Click(object sender, RoutedEventArgs e)
		{
			DateTime d = GTDService.GetDocumentDate(_data);
			// The whole record is passed as the target for the cause dictionary.
			AppData.Dictionarys.GetDictionary(DictionaryType.NoGuaranteeCauses, d).Exec(_data, null);
		}

		private void linkCurrency_Click(object sender, RoutedEventArgs e)
		{
			// The row-level links do nothing unless a row is focused.
			if (grid.GetFocusedRow() == null)
				return;
			DateTime d = GTDService.GetDocumentDate(_data);
			// The currency link passes the row's Currency object, whereas the payment method and
			// kind links pass the row itself.
			AppData.Dictionarys.GetDictionary(DictionaryType.Currency, d).Exec(((TransitGuaranteeDoc)grid.GetFocusedRow()).Currency, null);
		}

		private void linkPaymentGuaranteeMethodCode_Click(object sender, RoutedEventArgs e)
		{
			if (grid.GetFocusedRow() == null)
				return;
			DateTime d = GTDService.GetDocumentDate(_data);
			AppData.Dictionarys.GetDictionary(DictionaryType.PaymentGuaranteeMethods, d).Exec(grid.GetFocusedRow(), null);
		}

		private void linkDocKindCode2_Click(object sender, RoutedEventArgs e)
		{
			if (grid.GetFocusedRow() == null)
				return;
			DateTime d = GTDService.GetDocumentDate(_data);
			AppData.Dictionarys.GetDictionary(DictionaryType.DocumentCode, d).Exec(grid.GetFocusedRow(), null);
		}

		private void bAdd_Click(object sender, RoutedEventArgs e)
		{
			// New rows are created for the main object and focused at once; focus then goes to the
			// kind editor of the current mode.
			TransitGuaranteeDoc r = new TransitGuaranteeDoc((BrokerSaveObject)_data.MainObject);
			if (_data.GuaranteePresent)
				r.DocKindCode = "07040";
			_data.Documents.Add(r);
			view.FocusedRow = r;
			if (_data.GuaranteePresent)
				FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this),eDocKindCode);
			else
				FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), eDocKindCode2);
		}
		private void bDelete_Click(object sender, RoutedEventArgs e)
		{
			TransitGuaranteeDoc d = grid.GetFocusedRow() as TransitGuaranteeDoc;
			if (d == null)
			{
				MessageBox.Show("Выберите запись для удаления!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
				return;
			};
			MessageBoxResult result = MessageBox.Show("Вы действительно хотите удалить выбранную запись?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
			if (result == MessageBoxResult.Yes)
				_data.Documents.Remove(d);
		}
		private void bDeleteAll_Click(object sender, RoutedEventArgs e)
		{
			if (_data.Documents.Count > 0)
			{
				MessageBoxResult result = MessageBox.Show("Вы действительно хотите удалить все записи?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
				if (result == MessageBoxResult.Yes)
				{
					_data.Documents.Clear();
					// After delete-all one blank row is added again, as in SetDataSource.
					bAdd_Click(this, new RoutedEventArgs());
				}
			}
		}
		private void grid_CustomUnboundColumnData(object sender, GridColumnDataEventArgs e)
		{
			if (e.Column.FieldName == "NumRow" && e.IsGetData)
			{
				// The row number follows display order: a row at handle 0 shows 1, at handle 4
				// shows 5.
				e.Value = grid.GetRowHandleByListIndex(e.ListSourceRowIndex) + 1;
			}
		}
		#endregion

		private void view_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
		{
			TransitGuaranteeDoc doc = view.FocusedRow as TransitGuaranteeDoc;

			if (doc == null)
				return;
			// Detached so loading the selection from the document does not write it back into the
			// same document.
			eGoodsNumbers.EditValueChanged -= eGoodsNumbers_EditValueChanged;
			eGoodsNumbers.SelectedItems.Clear();
			eGoodsNumbers.SelectedItems.AddRange(_goodsInfo.Where(x => doc.GoodsNumbers.Contains(x.Number)));
			eGoodsNumbers.EditValueChanged += eGoodsNumbers_EditValueChanged;
		}

		private void eGoodsNumbers_EditValueChanged(object sender, EditValueChangedEventArgs e)
		{
			TransitGuaranteeDoc doc = view.FocusedRow as TransitGuaranteeDoc;

			if (doc == null)
				return;
			eGoodsNumbers.EditValueChanged -= eGoodsNumbers_EditValueChanged;
			// The selection replaces the document's goods numbers, and the GoodsNumbersStr
			// notification refreshes that column in the grid.
			IEnumerable<GoodsInfo> selectedItems = eGoodsNumbers.SelectedItems.Select(x => x as GoodsInfo);
			doc.GoodsNumbers.Clear();
			foreach (GoodsInfo item in selectedItems)
				doc.GoodsNumbers.Add(item.Number);
			doc.DoPropertyChanged("GoodsNumbersStr");
			eGoodsNumbers.EditValueChanged += eGoodsNumbers_EditValueChanged;
		}

		private void TextBlock_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// Clicking the text toggles the goods popup; Handled keeps the click from going
			// further.
			eGoodsNumbers.IsPopupOpen = !eGoodsNumbers.IsPopupOpen;
			e.Handled = true;

		}
	}
}
