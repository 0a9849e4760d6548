/*
 * Loads dictionary types from assemblies by reflection, hands them out by ID, narrows a
 * dictionary's records with a predicate, and shows one dictionary in a DevExpress grid window with
 * add, edit, delete and select. DictionaryList.Load creates one instance of each marked
 * BaseDictionary subclass, and GetDictionary returns that same shared instance each time after
 * overwriting its Language and Parameters. Setting Parameters on a PredicateFilteredDictionary may
 * rebuild its visible List from OriginalList. DictWindow builds grid columns from attributes on
 * the record type. It edits records through a dialog type built from the dictionary's TypeEditDlg,
 * then saves through SaveObject and BaseDictionaryRecord.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using DevExpress.Data;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Settings;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Core;
using Sector.Core;

namespace BaseDict
{
	public partial class DictionaryList : List<object>
	{
		public DictionaryList()
		{
            IsLoaded = false;
		}

        /// <summary>
        /// True only after a Load pass finishes; an unsupported type throws mid-scan and leaves
        /// this false with the list partly filled.
        /// </summary>
        public bool IsLoaded { get; private set; }
        public DictionaryCatalog Catalog { get; } = new DictionaryCatalog();
        /// <summary>
        /// Clears first, so a second call replaces the list rather than appending. Only the first
        /// DictionaryAttribute found directly on a type counts, because inherit is false, and only
        /// if its Load flag is set.
        /// </summary>
        public void Load(System.Reflection.Assembly assembly, System.Reflection.Assembly assemblyDialogs)
        {
            IsLoaded = false;
            Clear();
            foreach (var item in assembly.GetTypes())
            {
                var attr = item.GetCustomAttributes(typeof(DictionaryAttribute), false);
                if (attr != null &&
                    attr.Length > 0 &&
                    ((DictionaryAttribute)attr[0]).Load
                )
                {
                    if (item.IsSubclassOf(typeof (BaseDictionary)))
                    {
                        // Activator.CreateInstance needs a public parameterless constructor; the
                        // dialogs assembly is kept on each dictionary for later lookups.
                        var dict = (BaseDictionary)Activator.CreateInstance(item);
                        dict.AssemblyDialogs = assemblyDialogs;
                        Add(dict);
                    }
                    else
                    {
                        // A marked type that is not a BaseDictionary aborts the whole load rather
                        // than being skipped.
                        throw new Exception("DictionaryList - Load. Не поддерживаемый тип " + item.FullName);
                    }
                }
            }
            IsLoaded = true;
        }

        public void Load(string Path, string DlgPath)
        {
            var assembly = Assembly.LoadFrom(Path);
            var assemblyDialogs = Assembly.LoadFrom(DlgPath);

            Load(assembly, assemblyDialogs);
        }

        /// <summary>
        /// Default language 570. For example, GetDictionary(3, "x") becomes GetDictionary(3, 570,
        /// ["x"]); an int second argument picks the (ID, langID) overload instead.
        /// </summary>
        public BaseDictionary GetDictionary(int ID, params Object[] aparams)
		{
			return GetDictionary(ID, 570, aparams);
		}
		/// <summary>
		/// Linear scan returning the first match by ID. Language and Parameters are written onto
		/// the shared instance, so every holder of this dictionary sees the latest caller's values.
		/// Setting Parameters may re-filter a PredicateFilteredDictionary. An unknown ID throws.
		/// </summary>
		public BaseDictionary GetDictionary(int ID, int langID, params Object[] aparams)
		{
			foreach (BaseDictionary item in this)
			{
				if (item.ID == ID)
				{
					item.Language = langID;
					item.Parameters = aparams;
					return item;
				}
			}
			throw new System.Exception("Не найден справочник " + ID.ToString());
		}

		public BaseDictionary GetDictionary(int ID)
		{
			// Passing null makes Parameters null rather than an empty array.
			return GetDictionary(ID, 570, null);
		}

		/// <summary>
		/// Besides reporting existence, resets the found dictionary's Language to 570 as a side
		/// effect.
		/// </summary>
		public bool ExistDictionary(int ID)
		{
			foreach (BaseDictionary item in this)
			{
				if (item.ID == ID)
				{
					item.Language = 570;
					return true;
				}
			}
			return false;
		}

		public BaseDictionary GetDictionary(int ID, int langID)
		{
			return GetDictionary(ID, langID, null);
		}
	}

	/// <summary>
	/// Keeps in List only those OriginalList records that pass a predicate given as the second
	/// element of Parameters.
	/// </summary>
	public abstract class PredicateFilteredDictionary : BaseDictionary
	{
		/// <summary>
		/// Null means no filtering: every original record is shown.
		/// </summary>
		protected System.Predicate<BaseDictionaryRecord> fExtraPredicate;

		public override object[] Parameters
		{
			get
			{
				return base.Parameters;
			}
			set
			{
				base.Parameters = value;
				System.Predicate<BaseDictionaryRecord> aextrafilter = ProcessPredicateParameter(value);
				// Re-filters when the predicate changes, or when the original list has records but
				// the visible list is empty. Delegate inequality compares method and target, so
				// passing the same delegate again does not re-filter while List is non-empty.
				if ((aextrafilter != fExtraPredicate) || ((fOriginalList != null && fOriginalList.Count > 0) && (fList != null && fList.Count == 0)))
				{
					this.fExtraPredicate = aextrafilter;
					SetFilter();
				}
			}
		}

		/// <summary>
		/// Example: {id, pred} yields pred; {pred} alone (length 1) or {id, "text"} yields null,
		/// which clears the filter.
		/// </summary>
		protected virtual System.Predicate<BaseDictionaryRecord> ProcessPredicateParameter(object[] parameters)
		{
			if (parameters != null && parameters.Length > 1)
			{
				var predicate = parameters[1] as System.Predicate<BaseDictionaryRecord>;
				if (predicate != null)
					return predicate;
            }
			return null;
		}

		protected virtual void SetFilter()
		{
			// The visible list is emptied and refilled in OriginalList order inside ModifyList.
			ModifyList(delegate(System.ComponentModel.IBindingList list)
			{
				list.Clear();
				foreach (BaseDictionaryRecord item in fOriginalList)
				{
					if (fExtraPredicate == null || fExtraPredicate(item))
					{
						list.Add(item);
					}
				}
			});
		}
	}
}

namespace BaseDict
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Linq;
	using System.Windows.Input;

	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Documents;
	using System.Windows.Media.Animation;
	using System.Windows.Shapes;
	using DevExpress.Data;
	using DevExpress.Utils;
	using DevExpress.Xpf.Editors;
	using DevExpress.Xpf.Editors.Settings;
	using DevExpress.Xpf.Grid;

	/// <summary>
	/// Логика взаимодействия для DictWindow.xaml
	/// </summary>
	public partial class DictWindow : BaseDictWindow
	{
		/// <summary>
		/// Only builds the XAML; no dictionary is bound and no columns are generated.
		/// </summary>
		public DictWindow()
		{
			InitializeComponent();
		}

		protected bool fIsVisibleEditPanel;
		protected bool fSelectOnDblClick;
		/// <summary>
		/// Builds the window around a dictionary: the edit panel is visible only when the
		/// dictionary has an edit dialog type. Size and columns come from attributes.
		/// </summary>
		public DictWindow(BaseDictionary aDict)
			: base(aDict)
		{
			this.fDict = aDict;

			InitializeComponent();

			IsVisibleEditPanel = fDict.TypeEditDlg != null;

			this.Title = this.fDict.Name;

			var attrs = aDict.GetType().GetCustomAttributes(typeof(DictionaryWindowAttribute), false);
			if (attrs != null && attrs.Length > 0)
			{
				var attr = (DictionaryWindowAttribute)attrs[0];
				// Maximized takes priority; Width and Height are used only when it is false.
				if (attr.Maximized)
				{
					this.WindowState = System.Windows.WindowState.Maximized;
				}
				else
				{
					this.Width = attr.Width;
					this.Height = attr.Height;
				}
			}

			// A temporary record is added and removed at once to learn the concrete record type
			// whose properties drive the columns.
			var o = aDict.List.AddNew();
			var oType = o.GetType();
			aDict.List.Remove(o);

			this.gridControl1.ItemsSource = aDict.List;
			this.tableView.ShowAutoFilterRow = true;
			var properties = oType.GetProperties();
			bool firstColumn = true;
			foreach (var item in properties)
			{
				var attrList = item.GetCustomAttributes(typeof(DictionaryGridColumnAttribute), false);
				if (attrList != null && attrList.Length > 0)
				{
					var attr = (DictionaryGridColumnAttribute)attrList[0];
					// XAML columns are cleared only when the first attributed property is found,
					// so a record type with no attributed properties keeps the designer columns.
					if (firstColumn)
						gridControl1.Columns.Clear();
					firstColumn = false;
					var col = new GridColumn();
					col.Header = attr.Name;
					col.Width = attr.Width;
					col.FieldName = item.Name;
					// Columns are read-only; all changes go through the edit dialog.
					col.AllowEditing = DefaultBoolean.False;
					col.ReadOnly = true;
					if (item.PropertyType == typeof(DateTime))
					{
						var editor = new DateEditSettings();
						// DateTime.MinValue is the date editor's null value.
						editor.NullValue = DateTime.MinValue;
						col.EditSettings = editor;
					}
					// Runs after the date check, so a memo setting replaces a date editor on the
					// same column.
					if (attr.ColumnEditor == GridColumnEditor.MemoEditSettings)
					{
						var editor = new TextEditSettings();
						editor.TextWrapping = System.Windows.TextWrapping.Wrap;
						col.EditSettings = editor;
					}
					// Strings get a plain text editor only when nothing above assigned one. Every
					// text editor then gets the tooltip template, and FindResource throws if that
					// resource key is missing.
					if (col.EditSettings == null && item.PropertyType == typeof(string))
						col.EditSettings = new TextEditSettings();
                    if (col.EditSettings is TextEditSettings textEditSettings)
                        textEditSettings.TrimmedTextToolTipContentTemplate = (DataTemplate)FindResource("TrimmedTextToolTipTemplate");
					col.Visible = attr.DefaultVisible;
					// -1 keeps the grid's default position.
					if (attr.VisibleIndex != -1)
						col.VisibleIndex = attr.VisibleIndex;
					if (attr.Sort != GridColumnSort.None)
					{
						col.SortMode = DevExpress.XtraGrid.ColumnSortMode.Default;
						col.SortOrder = attr.Sort == GridColumnSort.Ascending ? ColumnSortOrder.Ascending : ColumnSortOrder.Descending;
					}
					// Any other filter value leaves the grid's default auto-filter condition.
					switch (attr.ColumnFilter)
					{
						case GridColumnFilter.Contains:
							col.AutoFilterCondition = AutoFilterCondition.Contains;
							break;
						
						case GridColumnFilter.Equals:
							col.AutoFilterCondition = AutoFilterCondition.Equals;
							break;

						case GridColumnFilter.Like:
							col.AutoFilterCondition = AutoFilterCondition.Like;
							break;
					}
					// Dictionary-level hides, renames and position overrides run after the
					// attribute values, so they win.
					if (fDict.HiddenColumns != null && fDict.HiddenColumns.Count > 0 && fDict.HiddenColumns.Contains(item.Name))
					{
						col.Visible = false;
					}
					if (fDict.ColumnRenames != null && fDict.ColumnRenames.ContainsKey(item.Name))
					{
						col.Header = fDict.ColumnRenames[item.Name];
					}
					if (fDict.ColumnVisibleIndexOverrides != null && fDict.ColumnVisibleIndexOverrides.ContainsKey(item.Name))
					{
						col.VisibleIndex = fDict.ColumnVisibleIndexOverrides[item.Name];
					}

					gridControl1.Columns.Add(col);
				}
			}

			// Preset filter values are matched by field name; keys with no matching column are
			// skipped.
			foreach (var item in fDict.ColumnFilters)
			{
				var col = gridControl1.Columns[item.Key];
				if (col != null)
				{
					col.AutoFilterValue = item.Value;
				}
			}

			tableView.AllowEditing = false;

			tableView.FocusedRowChanged += new DevExpress.Xpf.Grid.FocusedRowChangedEventHandler(tableView_FocusedRowChanged);

			if (fDict != null)
			{
				// The revert button is both disabled and collapsed when the dictionary cannot
				// revert.
				var canRevert = fDict.CanRevert();
				bRevert.IsEnabled = canRevert;
				bRevert.Visibility = canRevert ? Visibility.Visible : Visibility.Collapsed;
			}
		}

		private void tableView_FocusedRowChanged(object sender, DevExpress.Xpf.Grid.FocusedRowChangedEventArgs e)
		{
			// Edit and delete buttons follow whether any row is focused.
			bEdit.IsEnabled = SelectedRow != null;
			bDelete.IsEnabled = SelectedRow != null;
		}

		public bool IsVisibleEditPanel
		{
			get
			{
				return fIsVisibleEditPanel;
			}
			set
			{
				// Shows a 50-unit top row with the edit panel, or collapses the row to zero height
				// and hides the panel.
				fIsVisibleEditPanel = value;
				if (fIsVisibleEditPanel)
				{
					grid.RowDefinitions[0].Height = new GridLength(50);
					editPanel.Visibility = Visibility.Visible;
				}
				else
				{
					grid.RowDefinitions[0].Height = new GridLength(0);
					editPanel.Visibility = Visibility.Hidden;
				}
			}
		}

		public bool SelectOnDblClick
		{
			get { return fSelectOnDblClick; }
			set
			{
				if (fSelectOnDblClick == value)
					return;
				fSelectOnDblClick = value;
			}
		}

		public override IBindingList DataSource
		{
			get { return gridControl1.ItemsSource as IBindingList; }
			set { gridControl1.ItemsSource = value; }
		}

		public override object SelectedRow
		{
			get
			{
				return gridControl1.GetFocusedRow();
			}
			set
			{
				// Finds the record's position in the dictionary's List, not in the current
				// DataSource. It focuses that row, steps down and back up, then sets the focus
				// again so the target row ends focused after the moves.
				var FocusedRowIndex = fDict.List.IndexOf(value);
				tableView.FocusedRow = gridControl1.GetRowByListIndex(FocusedRowIndex);
				tableView.MoveNextRow();
				tableView.MovePrevRow();
				tableView.FocusedRow = gridControl1.GetRowByListIndex(FocusedRowIndex);
			}
		}

		protected bool fIsModal;
		public override bool IsModal
		{
			get
			{
				return fIsModal;
			}
			set
			{
				fIsModal = value;
				// Modal windows show OK and label Cancel "Отмена". Non-modal windows hide both OK
				// and Cancel, and the Enter and Escape handlers check that visibility.
				if (fIsModal)
				{
					bOK.Visibility = Visibility.Visible;
					bCancel.Content = "Отмена";
				}
				else
				{
					bOK.Visibility = Visibility.Hidden;
					bCancel.Visibility = Visibility.Hidden;
					bCancel.Content = "Закрыть";
				}
			}
		}

		public override bool IsDialog
		{
			get { return IsModal; }
		}

		/// <summary>
		/// The dialog type needs a public constructor taking one SaveObject; it is given the record
		/// and shown modally over the owner. True means the user confirmed.
		/// </summary>
		protected bool? DoEditForm(object par, Window owner)
		{
			if (fDict.TypeEditDlg == null)
				throw new Exception("Класс " + fDict.GetType().FullName + ". Не задана TypeEditDlg. (DoEditForm)");
			var constructor = fDict.TypeEditDlg.GetConstructor(new Type[] { typeof(SaveObject) });
			if (constructor == null)
				throw new Exception("Класс " + this.GetType().FullName + " у класса " + fDict.TypeEditDlg.FullName + " не найден конструктор с параметром - (SaveObject). (DoEditForm)");
			var window = constructor.Invoke(new object[] { par }) as Window;
			window.Owner = owner;
			return window.ShowDialog();
		}

		public virtual void DoAdd(Window owner)
		{
			// AddNew inserts the new record into the bound list before editing, so a cancelled
			// dialog must remove it again.
			var o = DataSource.AddNew();
			var modelObj = o as BaseDictionaryRecord;
			if (modelObj != null)
				modelObj.Dictionary = fDict;
			this.tableView.FocusedRow = o;

			bool? result = DoEditForm(o, owner);
			if (result == true)
			{
				var rec = o as BaseDictionaryRecord;
				// Language is stamped and the record saved only on confirmation; the metric name
				// is built from the lower-cased dictionary type name.
				rec.Lang = fDict.Language;
				(o as SaveObject).Save();
				if (fDict.GetType()?.Name != null)
				{
					MetricsService.Inc($"dictionary_{fDict.GetType().Name.ToLower()}_record_created");
				}
			}
			else
				this.DataSource.Remove(o);
			// The grid is unbound around Update and then rebound, so it reloads whatever Update
			// changed. This happens whether the add was saved or cancelled.
			var ds = this.DataSource;
			this.DataSource = null;
			(o as SaveObject).Update();
			this.DataSource = ds;
		}

		public virtual void DoEdit(Window owner)
		{
			var SelectedRow = gridControl1.GetFocusedRow();
			if (SelectedRow != null)
			{
				// The dialog edits a shallow copy, so cancelling leaves the original record
				// untouched.
				var newObj = (SelectedRow as SaveObject).ShallowCopy();
				newObj.IsEditRecord = true;
				var result = DoEditForm(newObj, owner);
				if (result == true)
				{
					// Change detection happens before the swap, and only a real difference emits
					// the changed metric; Save runs either way.
					var canSave = !(SelectedRow as SaveObject).IsEqualTo(newObj);
					int FocusedRowIndex = DataSource.IndexOf(SelectedRow);
					// Replaces every occurrence of the original in DataSource, repeating IndexOf
					// until none is left, then replaces the first occurrence in OriginalList.
					while (FocusedRowIndex > -1)
					{
						DataSource[FocusedRowIndex] = newObj;
						FocusedRowIndex = DataSource.IndexOf(SelectedRow);
					}

					int origIndex = fDict.OriginalList.IndexOf(SelectedRow);
					if (origIndex > -1)
					{
						fDict.OriginalList[origIndex] = newObj;
					}

					try
					{
						// BeginSave and EndSave wrap the save only when the window is not showing
						// the original list. Any failure is reported in the error window instead
						// of propagating.
						if (!IsOriginalList)
							(newObj as BaseDictionaryRecord).BeginSave();
						(newObj as BaseDictionaryRecord).Save();
						if (!IsOriginalList)
							(newObj as BaseDictionaryRecord).EndSave();

						if (canSave)
						{
							if (fDict.GetType()?.Name != null)
							{
								MetricsService.Inc($"dictionary_{fDict.GetType().Name.ToLower()}_record_changed");
							}
						}
					}
					catch (Exception exc)
					{
						SendErrorWindow.ShowError("", exc, this);
					}
				}
			}
		}

		public virtual void DoDelete()
		{
			// Does nothing when no row is focused or the focused row is not a SaveObject.
			var SelectedRow = gridControl1.GetFocusedRow() as SaveObject;
			if (SelectedRow == null)
				return;
			if (MessageBox.Show(this, "Удалить выбранную запись?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
			{
				fDict.Delete(SelectedRow);
				// The record is removed from DataSource here only when DataSource is neither of
				// the dictionary's own lists.
				if (DataSource != null && DataSource != fDict.OriginalList && DataSource != fDict.List)
				{
					DataSource.Remove(SelectedRow);
				}
				gridControl1.RefreshData();
				if (fDict.GetType()?.Name != null)
				{
					MetricsService.Inc($"dictionary_{fDict.GetType().Name.ToLower()}_record_deleted");
				}
			}
		}

		private void bAdd_Click(object sender, RoutedEventArgs e)
		{
			var windowOwner = GetWindow(sender as DependencyObject);
			DoAdd(windowOwner);
		}

		private void bEdit_Click(object sender, RoutedEventArgs e)
		{
			var windowOwner = GetWindow(sender as DependencyObject);
			DoEdit(windowOwner);
		}

		/// <summary>
		/// A null selection shows a warning and keeps the window open; otherwise the OK event is
		/// raised and the window closes.
		/// </summary>
		public virtual void DoSelect(object obj)
		{
			if (obj == null)
			{
				MessageBox.Show(this, "Выберите запись!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
				return;
			}
			OnOkClicked(EventArgs.Empty);
			this.Close();
		}

		private void bDelete_Click(object sender, RoutedEventArgs e)
		{
			DoDelete();
		}

		private void bOK_Click(object sender, RoutedEventArgs e)
		{
			DoSelect(gridControl1.GetFocusedRow());
		}

		private void bCancel_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}

		#region - OnDoubleClick -
		private void tableView_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			// Double-click selects only in a modal window and only when the click hit a cell
			// editor or text block.
			if (IsModal && (e.OriginalSource is CellEditor || e.OriginalSource is System.Windows.Controls.TextBlock))
			{
				bOK_Click(null, null);
			}
		}
		#endregion

		#region - commands -
		/// <summary>
		/// Shortcuts are assigned in the static constructor: Ctrl+Insert adds, F2 edits,
		/// Ctrl+Delete deletes.
		/// </summary>
		public static System.Windows.Input.RoutedCommand cmdAdd;
		public static System.Windows.Input.RoutedCommand cmdEdit;
		public static System.Windows.Input.RoutedCommand cmdDelete;

		private void cmdAdd_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			var windowOwner = GetWindow(sender as DependencyObject);
			DoAdd(windowOwner);
		}

		private void cmdEdit_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			var windowOwner = GetWindow(sender as DependencyObject);
			// Unlike the buttons, the commands check the focused row themselves and warn when none
			// is focused.
			if (gridControl1.GetFocusedRow() == null)
			{
				MessageBox.Show(this, "Выберите запись!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
				return;
			}
			DoEdit(windowOwner);
		}

		private void cmdDelete_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			if (gridControl1.GetFocusedRow() == null)
			{
				MessageBox.Show(this, "Выберите запись!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
				return;
			}
			DoDelete();
		}

		static DictWindow()
		{
			cmdAdd = new System.Windows.Input.RoutedCommand();
			cmdEdit = new System.Windows.Input.RoutedCommand();
			cmdDelete = new System.Windows.Input.RoutedCommand();

			cmdAdd.InputGestures.Add(new System.Windows.Input.KeyGesture(Key.Insert, ModifierKeys.Control));
			cmdEdit.InputGestures.Add(new System.Windows.Input.KeyGesture(Key.F2));
			cmdDelete.InputGestures.Add(new System.Windows.Input.KeyGesture(Key.Delete, ModifierKeys.Control));
		}

		private void cmdEdit_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			// Edit and delete are available whenever the focused row handle is not -1.
			e.CanExecute = tableView.FocusedRowHandle != -1;
		}

		private void cmdDelete_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = tableView.FocusedRowHandle != -1;
		}
		#endregion

		/// <summary>
		/// Both the window's and the table view's Loaded events call Load, so this flag makes it
		/// run once. The finally block sets it even on failure, so Load is not retried.
		/// </summary>
		private bool loaded;

		private void BaseDictWindow_Loaded(object sender, RoutedEventArgs e)
		{
			Load();
		}

		private void Load()
		{
			if (loaded)
				return;
			try
			{
				eSearchEdit.DataContext = tableView;
				// Repeats the step-away-and-back nudge from SelectedRow so a row focused before
				// loading stays focused.
				if (tableView.FocusedRow != null)
				{
					var o = tableView.FocusedRow;
					tableView.MoveNextRow();
					tableView.MovePrevRow();
					tableView.FocusedRow = o;
				}
				gridControl1.Focus();
			}
			finally
			{
				loaded = true;
			}
		}

		private void KListener_KeyDown(object sender, RawKeyEventArgs args)
		{  }

		private void tableView_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
		{
			// Enter selects only when OK is visible, which means the window is modal; Escape
			// closes only when Cancel is visible.
			if (e.Key == Key.Return)
			{
				if (bOK.Visibility == Visibility.Visible)
				{
					bOK_Click(null, null);
				}
			}
			else if (e.Key == Key.Escape)
			{
				if (bCancel.Visibility == Visibility.Visible)
				{
					bCancel_Click(null, null);
				}
			}
		}

		private void gridControl1_KeyDown(object sender, KeyEventArgs e)
		{  }

		private void BaseDictWindow_Closed(object sender, EventArgs e)
		{
		}

		private void bRevert_Click(object sender, RoutedEventArgs e)
		{
			if (fDict == null)
				return;
			if (MessageBox.Show(this, "Вы уверенны что хотите восстановить справочник в исходное состояние? Все изменения внесенные Вами в справочнике будут потеряны!", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
			{
				// Runs only after the user confirms that all their changes will be lost.
				fDict.Revert(true);
			}
		}

		private void tableView_Loaded(object sender, RoutedEventArgs e)
		{
			Load();
		}

		/// <summary>
		/// Typing over the grid feeds the search box. "\b" drops the last character when there is
		/// one, for example "ab" becomes "a". Other text is appended only if it starts with a
		/// character at or above a space and the box text is not null, for example "ab" plus "c"
		/// becomes "abc".
		/// </summary>
		private void tableView_TextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
		{
			if (e.Text == "\b")
			{
				if ((eSearchEdit?.Text?.Length ?? 0 )> 0)
					eSearchEdit.Text = eSearchEdit.Text.Substring(0, eSearchEdit.Text.Length - 1);
			}
			else
			{
				var text = e.Text;

				if (eSearchEdit?.Text != null && !String.IsNullOrEmpty(text) && text[0] >= ' ')
				{
                    eSearchEdit.Text += text;
				}
			}
		}
	}
}
