// Stand-in for DevExpress.Xpf.Grid.CellValueChangedEventArgs: a cell's value was edited.
using System;

namespace DevExpress.Xpf.Grid
{
	/// <summary>
	/// Lacks the OldValue that DevExpress's class carries.
	/// </summary>
	public class CellValueChangedEventArgs : EventArgs
	{
		public CellValueChangedEventArgs(GridColumn column, object row, int rowHandle, object value)
		{
			Column = column;
			Row = row;
			RowHandle = rowHandle;
			Value = value;
		}

		public GridColumn Column { get; }

		public object Row { get; }

		public int RowHandle { get; }

		public object Value { get; }
	}
}
