/*
 * Edits the list of presented documents (G44 rows) for one owner object, usually a goods item of a
 * declaration, in a DevExpress grid. Setting DataSource binds the grid to its List, and the list
 * is never left empty: a blank row is added on open and after deletes. Toolbar and menu handlers
 * add, delete, import from Excel, copy and paste rows, and spread rows across sibling goods items;
 * each bulk edit of another item's list runs between BeginLoad and EndLoad. Typing a mode code
 * reloads a per-code set of greyed editors from the DesignForms table, and unloading removes blank
 * rows and syncs the data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BaseDict;
using BrokerDataClasses;
using BrokerDataClasses.Service;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Editors.Settings;
using BrokerDataClasses.Spr;
using System.Data;
using BrokerDataClasses.PaymentGuaranteeCalculation;
using CommonControl;
using Sector.Core;

namespace Broker.PGC {
    using GTD = BrokerDataClasses.GTD;

	/// <summary>
	/// Логика взаимодействия для eG44_.xaml
	/// </summary>
	public partial class eG44_ : UserControl {
		/// <summary>
		/// Holds the bound G44; its change callback rebinds the grid.
		/// </summary>
		public static readonly DependencyProperty DataSourceProperty;
		/// <summary>
		/// Registers DataSource with DataSourceChanged as its change callback, so every assignment,
		/// including the first, runs that binding logic.
		/// </summary>
		static eG44_() {
			var meta = new PropertyMetadata(DataSourceChanged);
			DataSourceProperty = DependencyProperty.Register("DataSource", typeof(G44), typeof(eG44_), meta);
		}
		public eG44_() {
			InitializeComponent();
			((GridColumn)cDocumentDate).EditSettings = new DateEditSettings{NullValue = DateTime.MinValue};

			// Collects the text, date and combo editors under gridRoot once; LoadConfig and
			// SetStyleControl restyle only controls in this list.
			fControls = DesignEditorWindow.GetControlsByType(gridRoot, new[] {
				typeof (TextEdit), typeof (DateEdit),typeof (ComboBoxEdit),typeof (DateEditor)
			});
			// The grey style applied to editors named by the loaded configuration.
			styleGTDTextEditGray = (Style) FindResource("GTDTextEditGray");
		}
		/// <summary>
		/// Element that gets keyboard focus after a row is added.
		/// </summary>
		public UIElement DefaultElement => ePresentedDocumentModeCode;

		void KeyUp(object sender, KeyEventArgs e)
		{
			// Enter either resolves a typed document code or moves on; F2 only opens the picker.
			if (e.Key == Key.Return)
			{
				if (sender == ePresentedDocumentModeCode)
				{
					// Set to true only when the dictionary lookup finds no record for the typed
					// text, which then opens the picker instead of assigning.
					var encount = false;
					var date = GTDService.GetDocumentDate(DataSource);
					// The dictionary is fetched for the document's date, so the set of valid codes
					// follows that date.
					var dict = AppData.Dictionarys.GetDictionary(33,date);
					sprDocumentCodeRec DocCode = null;
					if (!encount)
					{
						if (dict is sprDocumentCode)
						{
							var d = (dict as sprDocumentCode);
							DocCode = d.GetDocumentCodeByCode((sender as TextEdit).Text);
							encount = DocCode == null;
						}
					}
					// An unknown code opens the picker, and a known one is copied into the focused
					// row; if the dictionary is not a sprDocumentCode, neither happens.
					if (encount) {
						OpenDocumentCode();
					}
					else if (DocCode != null) {
						((SaveObject)view.FocusedRow).Assign(DocCode);
					}
				}
				((UIElement)sender).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
				// Marks Enter as handled after focus has moved to the next editor.
				e.Handled = true;
				return;
			}
			if (e.Key != Key.F2) return;
			if (sender == ePresentedDocumentModeCode) OpenDocumentCode();
		}
		static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			// DataSource must be a non-null G44; any other value throws.
			if (e.NewValue == null) throw new Exception("eG44_.DataSource не может быть null.");
			var control = (eG44_)sender;
			if (e.NewValue is G44)
			{
				var list = (G44)e.NewValue;
				control.grid.ItemsSource = list.List;
				// Keeps at least one row so the grid always has an editable line, then focuses the
				// last row.
				if (list.List.Count == 0)
					list.List.Add(new PGCG44_Data(list.MainObject));
				control.view.FocusedRow = list.List[list.List.Count-1];
				var gtdg=list.MainObject as GTDGoody;
				// Removing from all goods items is allowed only for a goods item that is not
				// itself a list item.
				control.delItemsAlll.IsEnabled = (gtdg!=null)&&(!gtdg.IsListGoodys);
				if (gtdg != null)
				{
					list.SyncG44_beforeopenG44();
				}
				return;
			}
			throw new Exception("eG44_.DataSource не поддерживает тип данных \"" + e.NewValue.GetType().FullName + "\"");
		}
		/// <summary>
		/// CLR wrapper over DataSourceProperty.
		/// </summary>
		public G44 DataSource
		{
			get { return (G44) GetValue(DataSourceProperty); }
			set { SetValue(DataSourceProperty, value); }
		}
		PGCG44_Data RowData => (PGCG44_Data)grid.GetFocusedRow();

		/// <summary>
		/// Returns to the layer below this control's Z-index and clears the recorded layer type
		/// name.
		/// </summary>
		private void button1_Click(object sender, RoutedEventArgs e) {
			(Tag as LayerManager).BackLayer(Panel.GetZIndex(this));
			(Tag as LayerManager).LastLayerTypeName = "";
		}

		/// <summary>
		/// A new row is bound to the owner, initialised, focused, and the mode code editor takes
		/// keyboard focus.
		/// </summary>
		private void bAdd_Click(object sender, RoutedEventArgs e) {
			var r = new PGCG44_Data(DataSource.MainObject);
			r.Init();
			DataSource.List.Add(r);
			view.FocusedRow = r;
			FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), DefaultElement);
		}

		/// <summary>
		/// Needs a focused row; after removal the row before it is focused, e.g. deleting index 3
		/// of 5 focuses the row now at index 2, and deleting index 0 focuses the new first row.
		/// </summary>
		private void bDelete_Click(object sender, RoutedEventArgs e) {
			var rd = grid.GetFocusedRow() as PGCG44_Data;
			if (rd == null) {
				MessageBox.Show("Выберите запись для удаления!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
				return;
			}
			var result = MessageBox.Show("Вы действительно хотите удалить выбранную запись?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
			if (result == MessageBoxResult.Yes) {
				var deleteIndex = DataSource.List.IndexOf(rd);
				DataSource.List.Remove(rd);
				if(DataSource.List.Count > 0)
					view.FocusedRow = deleteIndex > 0 ? DataSource.List[deleteIndex - 1] : DataSource.List[0];
				// Deleting the last row leaves one blank row, as DataSourceChanged does.
				if (DataSource.List.Count == 0) {
					DataSource.List.Add(new PGCG44_Data(DataSource.MainObject));
					view.FocusedRow = DataSource.List[0];
				}
			}		
		}

		private void linkDocumentCode_Click(object sender, RoutedEventArgs e)
		{
			OpenDocumentCode();
		}

		/// <summary>
		/// Opens the date-dependent dictionary against the focused row; with no focused row nothing
		/// happens.
		/// </summary>
		void OpenDocumentCode()
		{
			if (view.FocusedRow != null)
			{
				var date = GTDService.GetDocumentDate(DataSource);
				var d = AppData.Dictionarys.GetDictionary(33, date);
				d.Exec(view.FocusedRow, null);
			}
		}

		private void ePrDocumentDate_Loaded(object sender, RoutedEventArgs e) {
			((DateEdit) sender).NullValue = DateTime.MinValue;
		}

		/// <summary>
		/// Fills the unbound NumRow column with the 1-based position in grid order, e.g. row handle
		/// 0 shows 1.
		/// </summary>
		private void grid_CustomUnboundColumnData(object sender, GridColumnDataEventArgs e) {
			if (e.Column.FieldName == "NumRow" && e.IsGetData)
				e.Value = grid.GetRowHandleByListIndex(e.ListSourceRowIndex)+1;
		}
		/// <summary>
		/// Still requires a focused row, then clears the list and leaves exactly one blank row
		/// focused.
		/// </summary>
		private void bDeleteAll_Click(object sender, RoutedEventArgs e) {
			var rd = grid.GetFocusedRow() as PGCG44_Data;
			if (rd == null) {
				MessageBox.Show("Выберите запись для удаления!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
				return;
			}
			var result = MessageBox.Show("Вы действительно хотите удалить все записи?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
			if (result == MessageBoxResult.Yes) {
				DataSource.List.Clear();
				
					DataSource.List.Add(new PGCG44_Data(DataSource.MainObject));
					view.FocusedRow = DataSource.List[0];
			}
		}

		private void bImport_Click(object sender, RoutedEventArgs e)
		{
			// Goods items of a declaration can take the import for all goods; other owners let the
			// dialog write directly into this list.
			if (this.DataSource.MainObject is GTDGoody && this.DataSource.MainObject.MainObject is GTD)
			{
				// Imported rows land in this scratch list first, so nothing changes if the dialog
				// is cancelled.
				var l = new BindingList<PGCG44_Data>();
				var dlgAnswer = ExcelImportDlg.ShowExcelImportDialog(l, this.DataSource, null, true);
				if (dlgAnswer == true)
				{
						// For all goods, each imported row is copied into a new row owned by each
						// goods item rather than shared.
						if (ExcelImportDlg.IsAllGoodys)
						{
							var goodys = (this.DataSource.MainObject.MainObject as GTD).Goodys;
							foreach (var goody in goodys)
							{
								goody.g44.BeginLoad();
								try
								{
									if (ExcelImportDlg.IsClear)
									{
										goody.g44.List.Clear();
									}
									else
									{
										// Without the clear option, only blank rows (no name, no
										// number, minimum start date) are dropped before adding.
										goody.g44.List.Where(s => string.IsNullOrEmpty(s.DocumentName) && string.IsNullOrEmpty(s.DocumentNum) && s.DocumentStartDate == DateTime.MinValue).ToList().ForEach(s => goody.g44.List.Remove(s));
									}
									foreach (var s5 in l)
									{
										var n = new PGCG44_Data(goody);
										n.Assign(s5);
										goody.g44.List.Add(n);
									}
								}
								finally
								{
									goody.g44.EndLoad();
								}
							}
						}
						else
						{
							this.DataSource.BeginLoad();
							try
							{
								if (ExcelImportDlg.IsClear)
								{
									this.DataSource.List.Clear();
								}
								else
								{
									this.DataSource.List.Where(s => string.IsNullOrEmpty(s.DocumentName) && string.IsNullOrEmpty(s.DocumentNum) && s.DocumentStartDate == DateTime.MinValue).ToList().ForEach(s => this.DataSource.List.Remove(s));
								}
								// Here the imported row objects themselves are added to this
								// owner's list.
								for (var i = 0; i < l.Count; i++)
								{
									this.DataSource.List.Add(l[i]);
								}
							}
							finally
							{
								this.DataSource.EndLoad();
							}
						}

				}
				
			}
			else
			{
				ExcelImportDlg.ShowExcelImportDialog(this.DataSource.List, this.DataSource, null, false);
			}
		}

		private void button2_Click(object sender, RoutedEventArgs e) {
			DataSource.SortByCode();
		}

		/// <summary>
		/// On close, blank rows are dropped before the data is synced.
		/// </summary>
		private void UserControl_Unloaded(object sender, RoutedEventArgs e) {
			DataSource.RemoveBlankRow();
			DataSource.SyncG44();
		}

		/// <summary>
		/// Copies are made with no owner so the buffer does not tie rows to this item; paste
		/// rebinds them.
		/// </summary>
		private void itemCopy_Click(object sender, RoutedEventArgs e) {
			if (view.SelectedRows != null) {
				var r = new List<object>();
				foreach (var item in view.SelectedRows) {
					var i = new PGCG44_Data(null);
					i.Assign(item);
					r.Add(i);
				}
				AppData.Buffer = r;
			}
		}
		private void itemCopy_all_Click(object sender, RoutedEventArgs e) {
			// Copies selected rows to every goods item and every list item of the declaration
			// after confirmation.
			if (view.SelectedRows == null && !(this.DataSource.MainObject is GTDGoody) || !(this.DataSource.MainObject.MainObject is GTD))
			{
				return;
			}
			else
			{
				
				var a = MessageBox.Show("Копировать выбранные документы  на все дополнительные наименования (включая списочные товары)?","Продолжить?",MessageBoxButton.YesNo, MessageBoxImage.Question);
				if (a != MessageBoxResult.Yes) {
					return;
				}
			}

			var rows=view.SelectedRows.ToList();
			(this.DataSource.MainObject.MainObject as GTD).Goodys.ToList().ForEach(s =>
				{
					s.g44.BeginLoad();
					try
					{
						foreach (var item in rows.Where(obj => obj!=null && obj is PGCG44_Data))
						{
							var r = new PGCG44_Data(s);
							// IsLoaded is off while Assign copies fields into the new row, then
							// restored.
							r.IsLoaded = false;
							r.Assign(item);
							r.IsLoaded = true;
							// A row whose code, number and date already occur in the target list
							// is skipped, so repeating the copy adds nothing.
							if (!s.g44.List.Any(d => d.DocumentCode == r.DocumentCode && d.DocumentNum == r.DocumentNum && d.DocumentDate == r.DocumentDate))
							{
								s.g44.List.Add(r);
							}
						}
					}
					finally
					{
						s.g44.EndLoad();
					}
				});
			(this.DataSource.MainObject.MainObject as GTD).ListGoodys.ToList().ForEach(s =>
			{
				s.g44.BeginLoad();
				try
				{
					foreach (var item in rows.Where(obj => obj!=null && obj is PGCG44_Data))
					{
						var r = new PGCG44_Data(s);
						r.IsLoaded = false;
						r.Assign(item);
						r.IsLoaded = true;
						if (!s.g44.List.Any(d => d.DocumentCode == r.DocumentCode && d.DocumentNum == r.DocumentNum && d.DocumentDate == r.DocumentDate))
						{
							s.g44.List.Add(r);
						}
					}
				}
				finally
				{
					s.g44.EndLoad();
				}
			});
		}


		/// <summary>
		/// IsLoaded is off during the adds, then the string value is recalculated once at the end.
		/// </summary>
		private void itemPaste_Click(object sender, RoutedEventArgs e) {
			DataSource.IsLoaded = false;
			var l = (AppData.Buffer as IList<object>);
			if (l != null) {
				foreach (var item in l) {
					// Only PGCG44_Data items from the buffer are pasted, each as a new row owned
					// by this item.
					if (item != null && item is PGCG44_Data) {
						var r = new PGCG44_Data(DataSource.MainObject);
						r.Assign(item);
						DataSource.List.Add(r);
					}
				}
			}
			DataSource.IsLoaded = true;
			DataSource.ReCalcStringValue();
		}

		private void delItemsAlll_Click(object sender, RoutedEventArgs e)
		{
			if (view.SelectedRows == null && !(this.DataSource.MainObject is GTDGoody) || !(this.DataSource.MainObject.MainObject is GTD))
			{
				return;
			}
			else
			{

				var a = MessageBox.Show("Удалить выбранные документы со всех дополнительных наименований?", "Продолжить?", MessageBoxButton.YesNo, MessageBoxImage.Question);
				if (a != MessageBoxResult.Yes)
				{
					return;
				}
			}

			// Removes, from every goods item and list item including this one, all rows whose
			// code, number and date match a selected row.
			var rows = view.SelectedRows.ToList();
			var goodys = new List<GTDGoody>();
			var goods1 = (this.DataSource.MainObject.MainObject as GTD).Goodys;
			if (goods1 != null)
			{
				goodys.AddRange(goods1);
			}
			var goods2 = (this.DataSource.MainObject.MainObject as GTD).ListGoodys;
			if (goods2 != null)
			{
				goodys.AddRange(goods2);
			}
			goodys.ForEach(s =>
			{
				s.g44.BeginLoad();
				try
				{
					foreach (var item in rows.Where(obj => obj != null && obj is PGCG44_Data))
					{
						var r = new PGCG44_Data(this.DataSource.MainObject);
						r.Assign(item);
						foreach (var d in s.g44.List.Where(d => d.DocumentCode == r.DocumentCode && d.DocumentNum == r.DocumentNum && d.DocumentDate == r.DocumentDate).ToList())
						{
							s.g44.List.Remove(d);
						}
					}
				}
				finally
				{
					s.g44.EndLoad();
				}
			});
		}

		/// <summary>
		/// Paste is enabled only while the shared buffer holds something.
		/// </summary>
		private void menu_Loaded(object sender, RoutedEventArgs e) {
			itemPaste.IsEnabled = (AppData.Buffer != null);
		}

		private void bInstruction_Click(object sender, RoutedEventArgs e) {
			Helper.OpenInstruction(DataSource, "g44");
		}

		/// <summary>
		/// A null code becomes an empty string before the configuration reload.
		/// </summary>
		private void ePresentedDocumentModeCode_EditValueChanged(object sender, EditValueChangedEventArgs e) {
			var code = e.NewValue as string;
			if (code == null) code = string.Empty;
			LoadConfig(code);
		}

		/// <summary>
		/// True only while LoadConfig runs.
		/// </summary>
		public bool IsLoadingConfig;
		private readonly List<Object> fControls;
		private Style styleGTDTextEditGray;
		public void LoadConfig(string code)
		{
			

			// All collected editors lose their style first, so greyed editors from a previous code
			// do not carry over.
			IsLoadingConfig = true;
			try
			{
				// Убираем все стили
				foreach (var control in fControls)
				{
					if (control is FrameworkElement)
						((FrameworkElement)control).Style = null;
				}

				// Загружаем новую кофигурацию
				var cmd = new SqlCommand();
				cmd.Connection = AppData.Connection;
				// Rows with code '-' apply to every code, and rows for the given code are added;
				// each row names one component to grey out.
				cmd.CommandText = "select [component],[code] from [DesignForms] where [code]='-'\nunion all\nselect [component],[code] from [DesignForms] where [code]=@code";
				cmd.Parameters.AddWithValue("@code", code);
				using (var reader = cmd.ExecuteReader())
				{
					while (reader.Read())
					{
						if ((string) reader["code"] == "-" || (string) reader["code"] == code)
							SetStyleControl((string) reader["component"]);
					}
				}
			}
			finally
			{
				IsLoadingConfig = false;
			}
		}

		/// <summary>
		/// A name "A.B" greys control B only if it or one of its logical ancestors is named A; a
		/// name without a dot greys every collected control with that name, and a name with more
		/// than one dot is matched as a whole string.
		/// </summary>
		private void SetStyleControl(string componentName)
		{
			var name = componentName;
			var parentName = "";
			var n=componentName.Split('.');
			if (n != null&&n.Length==2)
			{
				name = n[1];
				parentName = n[0];
			}
			foreach (var control in fControls)
			{
				if (control is FrameworkElement)
				{
					var c = (FrameworkElement) control;
					if (c.Name == name)
					{
						if (parentName == "")
							c.Style = styleGTDTextEditGray;
						else
						{
							FrameworkElement p = c;
							while (p != null)
							{
								if (p.Name == parentName)
								{
									c.Style = styleGTDTextEditGray;
									break;
								}
								p = p.Parent as FrameworkElement;
							}
						}
					}

				}
			}
		}

		private void EPresentedDocumentModeCode_OnLostFocus(object sender, RoutedEventArgs e)
		{
		}

		/// <summary>
		/// Copies selected rows to the list items whose TotalGoodyID equals this goods item's ID,
		/// taken from a declaration or else a KTS2 parent; any other parent throws.
		/// </summary>
		private void itemCopyonetoall_Click(object sender, RoutedEventArgs e)
		{
			if (view.SelectedRows == null && !(this.DataSource.MainObject is GTDGoody))
			{
				return;
			}
			var goody = this.DataSource.MainObject as GTDGoody;
			if (goody == null)
			{
				return;
			}
			var parentTG=goody.MainObject as GTD;
			List<GTDGoody> goodyes;
			if (parentTG == null)
			{
				var kts = goody.MainObject as BrokerDataClasses.KTS.KTS2;
				if (kts == null)
				{
					throw new Exception("Не удалось скопировать. EG44_.itemCopyonetoall_Click()");
				} 
				goodyes=kts.ListGoodys.Cast<GTDGoody>().ToList();
			}
			else
			{
				goodyes =parentTG.ListGoodys.ToList();
			}
			var a = MessageBox.Show("Копировать выбранные документы  на списочные товары?", "Продолжить?", MessageBoxButton.YesNo, MessageBoxImage.Question);
			if (a != MessageBoxResult.Yes)
			{
				return;
			}
				
			var rows = view.SelectedRows.ToList();
			var list = goodyes.Where(s => s.TotalGoodyID == goody.ID);
			foreach (var g in list)
			{
				if (g != null && g.g44 != null)
				{
					// Here a duplicate must also match the document name, besides code, number and
					// date.
					rows.Cast<G44_Data>()
						.Where(s => !g.g44.List.Any(d => d.DocumentCode == s.DocumentCode && d.DocumentNum == s.DocumentNum && d.DocumentName==s.DocumentName && d.DocumentDate == s.DocumentDate))
						.ToList().ForEach(s =>
						{
							var r = new PGCG44_Data(g);
							r.Assign(s);
							g.g44.List.Add(r);
						});

				}
			}
			

		}

		private void ETemporaryImportCode_OnPreviewKeyDown(object sender, KeyEventArgs e)
		{
			// Backspace or Delete clears the combo value; the key is not marked handled.
			if (e.Key == Key.Back || e.Key == Key.Delete)
			{
				(sender as ComboBoxEdit).EditValue = null;
			}
		}

		/// <summary>
		/// Only for a total goods item: removes matching rows from its list items, then from the
		/// total item itself.
		/// </summary>
		private void delItemsAllfromListGoodys_Click(object sender, RoutedEventArgs e)
		{
			if (view.SelectedRows == null && !(this.DataSource.MainObject is GTDGoody) || !(this.DataSource.MainObject.MainObject is GTD))
			{
				return;
			}

			var gtdGoody = this.DataSource.MainObject as GTDGoody;
			if (gtdGoody == null || !gtdGoody.IsTotalGoody)
					{
				return;
			}
			
			{

				var a = MessageBox.Show("Удалить выбранные документы с товаров списка?", "Продолжить?", MessageBoxButton.YesNo, MessageBoxImage.Question);
				if (a != MessageBoxResult.Yes)
				{
					return;
				}
			}

			var rows = view.SelectedRows.ToList();
			var remlist = new List<PGCG44_Data>();
			(this.DataSource.MainObject.MainObject as GTD).ListGoodys.Where(s=>s.TotalGoodyID==gtdGoody.ID).ToList().ForEach(s =>
			{
				s.g44.BeginLoad();
				try
				{
					foreach (var item in rows.Where(obj => obj != null && obj is PGCG44_Data))
					{
						var r = new PGCG44_Data(this.DataSource.MainObject);
						r.Assign(item);
						foreach (var d in s.g44.List.Where(d => d.DocumentCode == r.DocumentCode && d.DocumentNum == r.DocumentNum && d.DocumentDate == r.DocumentDate).ToList())
						{
							s.g44.List.Remove(d);
						}
						remlist.Add(r);
					}
				}
				finally
				{
					s.g44.EndLoad();
				}
			});
			// The same code, number and date are then removed from the total goods item's own
			// list.
			foreach (var rem in remlist.Distinct())
			{
				var r = new PGCG44_Data(this.DataSource.MainObject);
				r.Assign(rem);
				foreach (var d in gtdGoody.g44.List.Where(d => d.DocumentCode == r.DocumentCode && d.DocumentNum == r.DocumentNum && d.DocumentDate == r.DocumentDate).ToList())
				{
					gtdGoody.g44.List.Remove(d);
				}
			}
			remlist.Clear();
		}
	}
}
