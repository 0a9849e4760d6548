// Stand-in for DevExpress.Xpf.Grid.EditorEventArgs: a cell's editor was shown. The stand-in's cells
// are edited in plain text boxes, so Editor is null.
using System;
using DevExpress.Xpf.Editors;

namespace DevExpress.Xpf.Grid
{
	public class EditorEventArgs : EventArgs
	{
		public EditorEventArgs(GridColumn column, int rowHandle, BaseEdit editor)
		{
			Column = column;
			RowHandle = rowHandle;
			Editor = editor;
		}

		public GridColumn Column { get; }

		public int RowHandle { get; }

		public BaseEdit Editor { get; }

		public bool Handled { get; set; }
	}
}
