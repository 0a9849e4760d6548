// Stand-in for DevExpress.Xpf.Grid.GridControl: shows ItemsSource by Columns in its View.
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace DevExpress.Xpf.Grid
{
	public partial class GridControl : ContentControl
	{
		public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(object), typeof(GridControl),
			new PropertyMetadata(null, (d, e) => ((GridControl)d).OnItemsSourceChanged(e.OldValue, e.NewValue)));

		public static readonly DependencyProperty ViewProperty = DependencyProperty.Register("View", typeof(DataViewBase), typeof(GridControl),
			new PropertyMetadata(null, (d, e) => ((GridControl)d).OnViewChanged((DataViewBase)e.OldValue, (DataViewBase)e.NewValue)));

		private bool fRefreshPending;

		public GridControl()
		{
			Columns = new GridColumnCollection(this);
			View = new TableView();
		}

		public object ItemsSource
		{
			get { return GetValue(ItemsSourceProperty); }
			set { SetValue(ItemsSourceProperty, value); }
		}

		public DataViewBase View
		{
			get { return (DataViewBase)GetValue(ViewProperty); }
			set { SetValue(ViewProperty, value); }
		}

		public GridColumnCollection Columns { get; }

		/// <summary>
		/// With no Columns, one column is shown for each field of the rows.
		/// </summary>
		public bool AutoPopulateColumns { get; set; }

		/// <summary>
		/// AddNew: a column for each row property the declared columns lack.
		/// </summary>
		public AutoGenerateColumnsMode AutoGenerateColumns { get; set; }

		public event GridColumnDataEventHandler CustomUnboundColumnData;

		/// <summary>
		/// Kept for the forms that handle it; the stand-in shows cells with their own text and does not raise it.
		/// </summary>
		public event CustomColumnDisplayTextEventHandler CustomColumnDisplayText;

		internal object GetUnboundValue(GridColumn column, object row)
		{
			IList list = (ItemsSource as IListSource)?.GetList() ?? ItemsSource as IList;
			GridColumnDataEventArgs e = new GridColumnDataEventArgs(column, row, list?.IndexOf(row) ?? -1, true);
			CustomUnboundColumnData?.Invoke(this, e);
			return e.Value;
		}

		private string fFilterString;

		/// <summary>
		/// Shows only the rows whose field equals the value: "[Field] = Value".
		/// </summary>
		public string FilterString
		{
			get { return fFilterString; }
			set { fFilterString = value; RefreshData(); FilterChanged?.Invoke(this, new RoutedEventArgs()); }
		}

		/// <summary>
		/// The filter as a criteria object; null when there is none.
		/// </summary>
		public DevExpress.Data.Filtering.CriteriaOperator FilterCriteria
		{
			get { return DevExpress.Data.Filtering.CriteriaOperator.Parse(FilterString); }
			set { FilterString = value?.ToString(); }
		}

		public event RoutedEventHandler FilterChanged;

		private bool fIsFilterEnabled = true;

		/// <summary>
		/// When false, FilterString is kept but not applied.
		/// </summary>
		public bool IsFilterEnabled
		{
			get { return fIsFilterEnabled; }
			set { fIsFilterEnabled = value; RefreshData(); }
		}

		/// <summary>
		/// The rows of ItemsSource; a DataTable gives its DefaultView.
		/// </summary>
		internal IEnumerable Rows
		{
			get { return (ItemsSource as IListSource)?.GetList() ?? ItemsSource as IEnumerable; }
		}

		public object GetFocusedRow()
		{
			return View?.FocusedRow;
		}

		/// <summary>
		/// The row shown at the handle, or null.
		/// </summary>
		public object GetRow(int rowHandle)
		{
			return View?.GetRowByHandle(rowHandle);
		}

		/// <summary>
		/// The row at the index of ItemsSource, or null when there is none.
		/// </summary>
		public object GetRowByListIndex(int listIndex)
		{
			IList list = ItemsSource as IList;
			return list != null && listIndex >= 0 && listIndex < list.Count ? list[listIndex] : null;
		}

		/// <summary>
		/// Starts a bulk change of the rows; the view is shown again at the matching EndDataUpdate.
		/// </summary>
		public void BeginDataUpdate()
		{
			fDataUpdateLevel++;
		}

		public void EndDataUpdate()
		{
			if (fDataUpdateLevel > 0 && --fDataUpdateLevel == 0)
			{
				RefreshData();
			}
		}

		private int fDataUpdateLevel;

		/// <summary>
		/// Shows the current rows of ItemsSource again.
		/// </summary>
		/// <summary>The stand-in draws no groups: the rows are only sorted by the column.</summary>
		public void GroupBy(GridColumn column, DevExpress.Data.ColumnSortOrder sortOrder)
		{
			column.SortOrder = sortOrder;
		}

		public bool IsValidRowHandle(int rowHandle)
		{
			return GetRow(rowHandle) != null;
		}

		/// <summary>
		/// The number of rows shown.
		/// </summary>
		public int VisibleRowCount
		{
			get { return View?.RowCount ?? 0; }
		}

		/// <summary>
		/// The stand-in shows no group rows, so a row's visible index is its handle.
		/// </summary>
		public int GetRowHandleByVisibleIndex(int visibleIndex)
		{
			return visibleIndex;
		}

		/// <summary>
		/// The handle of the row at the index of ItemsSource; -1 when it is not shown.
		/// </summary>
		public int GetRowHandleByListIndex(int listIndex)
		{
			return View?.GetRowHandle(GetRowByListIndex(listIndex)) ?? -1;
		}

		/// <summary>
		/// Drops from the filter string the "And" parts on the column's field.
		/// </summary>
		public void ClearColumnFilter(string fieldName)
		{
			if (string.IsNullOrEmpty(FilterString))
			{
				return;
			}
			string[] parts = System.Text.RegularExpressions.Regex.Split(FilterString, @"\s+And\s+");
			FilterString = string.Join(" And ", System.Linq.Enumerable.Where(parts, part => part.IndexOf("[" + fieldName + "]", StringComparison.OrdinalIgnoreCase) < 0));
		}

		public void RefreshData()
		{
			View?.Refresh();
		}

		private void OnViewChanged(DataViewBase oldView, DataViewBase newView)
		{
			if (oldView != null)
			{
				oldView.Grid = null;
			}
			if (newView != null)
			{
				newView.Grid = this;
			}
			Content = newView;
			RefreshData();
		}

		/// <summary>
		/// Raised after ItemsSource is replaced and the rows are shown again.
		/// </summary>
		public event ItemsSourceChangedEventHandler ItemsSourceChanged;

		private void OnItemsSourceChanged(object oldSource, object newSource)
		{
			ItemsSourceChangedEventArgs changed = new ItemsSourceChangedEventArgs(oldSource, newSource);
			oldSource = (oldSource as IListSource)?.GetList() ?? oldSource;
			newSource = (newSource as IListSource)?.GetList() ?? newSource;
			if (oldSource is IBindingList oldBindingList)
			{
				oldBindingList.ListChanged -= Source_Changed;
			}
			else if (oldSource is INotifyCollectionChanged oldCollection)
			{
				oldCollection.CollectionChanged -= Source_Changed;
			}
			if (newSource is IBindingList newBindingList)
			{
				newBindingList.ListChanged += Source_Changed;
			}
			else if (newSource is INotifyCollectionChanged newCollection)
			{
				newCollection.CollectionChanged += Source_Changed;
			}
			RefreshData();
			ItemsSourceChanged?.Invoke(this, changed);
		}

		/// <summary>
		/// Changes of the source are shown once the dispatcher is idle, so a reload of many rows
		/// refreshes the view once.
		/// </summary>
		private void Source_Changed(object sender, EventArgs e)
		{
			if (fRefreshPending)
			{
				return;
			}
			fRefreshPending = true;
			Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(delegate
			{
				fRefreshPending = false;
				RefreshData();
			}));
		}
	}
}
