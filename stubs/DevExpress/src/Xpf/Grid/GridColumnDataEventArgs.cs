// Stand-in for DevExpress.Xpf.Grid.GridColumnDataEventArgs: the grid asks for (IsGetData) an unbound cell's Value.
using System;
using System.ComponentModel;

namespace DevExpress.Xpf.Grid
{
	public class GridColumnDataEventArgs : EventArgs
	{
		private readonly object fRow;

		public GridColumnDataEventArgs(GridColumn column, object row, int listSourceRowIndex, bool isGetData)
		{
			Column = column;
			fRow = row;
			ListSourceRowIndex = listSourceRowIndex;
			IsGetData = isGetData;
		}

		public GridColumn Column { get; }

		public int ListSourceRowIndex { get; }

		public bool IsGetData { get; }

		public bool IsSetData
		{
			get { return !IsGetData; }
		}

		public object Value { get; set; }

		/// <summary>
		/// The named property of the row, or null when the row has none.
		/// </summary>
		public object GetListSourceFieldValue(string fieldName)
		{
			return fRow == null ? null : TypeDescriptor.GetProperties(fRow).Find(fieldName, false)?.GetValue(fRow);
		}
	}
}
