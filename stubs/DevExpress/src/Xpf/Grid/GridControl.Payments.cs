// Stand-in for DevExpress.Xpf.Grid.GridControl (members of the payment windows): total summaries of
// the shown rows. Sum/Min/Max/Count/Average are computed here, Custom by the CustomSummary handler.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DevExpress.Data;

namespace DevExpress.Xpf.Grid
{
	public partial class GridControl
	{
		public ObservableCollection<GridSummaryItem> TotalSummary { get; } = new ObservableCollection<GridSummaryItem>();

		public event CustomSummaryEventHandler CustomSummary;

		/// <summary>
		/// Writes the value into the column's field of the row at the handle and shows the rows again.
		/// </summary>
		public void SetCellValue(int rowHandle, GridColumn column, object value)
		{
			object row = GetRow(rowHandle);
			System.ComponentModel.PropertyDescriptor property = row == null || column?.FieldName == null ? null
				: System.ComponentModel.TypeDescriptor.GetProperties(row).Find(column.FieldName, false);
			if (property != null && !property.IsReadOnly)
			{
				property.SetValue(row, value == null ? null : Convert.ChangeType(value, Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType));
				RefreshData();
			}
		}

		/// <summary>
		/// Kept for the callers that ask for fresh totals: the columns' TotalSummaries are computed
		/// from the shown rows whenever they are read (the stand-in draws no footer).
		/// </summary>
		public void UpdateTotalSummary()
		{
		}

		/// <summary>
		/// The totals of the TotalSummary items on the column's field.
		/// </summary>
		internal IList<GridTotalSummaryData> TotalsOf(GridColumn column)
		{
			return TotalSummary.Where(item => item.FieldName == column.FieldName)
				.Select(item => new GridTotalSummaryData(item, CalcTotal(item, column))).ToList();
		}

		private object CalcTotal(GridSummaryItem item, GridColumn column)
		{
			int count = View?.RowCount ?? 0;
			List<KeyValuePair<int, object>> rows = new List<KeyValuePair<int, object>>();
			for (int handle = 0; handle < count; handle++)
			{
				rows.Add(new KeyValuePair<int, object>(handle, View.GetRowByHandle(handle)));
			}
			if (item.SummaryType == SummaryItemType.Custom)
			{
				CustomSummaryEventArgs start = new CustomSummaryEventArgs(item, CustomSummaryProcess.Start, -1, null, null, null);
				CustomSummary?.Invoke(this, start);
				object total = start.TotalValue;
				foreach (KeyValuePair<int, object> row in rows)
				{
					CustomSummaryEventArgs calc = new CustomSummaryEventArgs(item, CustomSummaryProcess.Calculate, row.Key, row.Value, column.GetCellValue(row.Value), total);
					CustomSummary?.Invoke(this, calc);
					total = calc.TotalValue;
				}
				CustomSummaryEventArgs finish = new CustomSummaryEventArgs(item, CustomSummaryProcess.Finalize, -1, null, null, total);
				CustomSummary?.Invoke(this, finish);
				return finish.TotalValue;
			}
			List<decimal> values = rows.Select(r => column.GetCellValue(r.Value)).Where(v => v != null && !(v is string s && s.Length == 0))
				.Select(v => Convert.ToDecimal(v)).ToList();
			switch (item.SummaryType)
			{
				case SummaryItemType.Sum:
					return values.Sum();
				case SummaryItemType.Min:
					return values.Count == 0 ? (object)null : values.Min();
				case SummaryItemType.Max:
					return values.Count == 0 ? (object)null : values.Max();
				case SummaryItemType.Count:
					return rows.Count;
				case SummaryItemType.Average:
					return values.Count == 0 ? (object)null : values.Average();
				default:
					return null;
			}
		}
	}
}
