// Stand-in for DevExpress.Xpf.Grid.ShowingEditorEventArgs: a cell is about to be edited; Cancel keeps it read-only.
using System;

namespace DevExpress.Xpf.Grid
{
	public class ShowingEditorEventArgs : EventArgs
	{
		public ShowingEditorEventArgs(GridColumn column, object row, int rowHandle)
		{
			Column = column;
			Row = row;
			RowHandle = rowHandle;
		}

		public GridColumn Column { get; }

		public object Row { get; }

		public int RowHandle { get; }

		public bool Cancel { get; set; }
	}
}
