// Stand-in for DevExpress.Xpf.Grid.FocusedRowChangedEventArgs.
using System;

namespace DevExpress.Xpf.Grid
{
	public class FocusedRowChangedEventArgs : EventArgs
	{
		public FocusedRowChangedEventArgs(object oldRow, object newRow)
		{
			OldRow = oldRow;
			NewRow = newRow;
		}

		public object OldRow { get; }

		public object NewRow { get; }

		/// <summary>Kept only: the focus has already moved when the event is raised.</summary>
		public bool Handled { get; set; }
	}
}
