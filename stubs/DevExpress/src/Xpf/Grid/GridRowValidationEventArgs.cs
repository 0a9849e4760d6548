// Stand-in for DevExpress.Xpf.Grid.GridRowValidationEventArgs: the row being validated and the verdict.
using System;

namespace DevExpress.Xpf.Grid
{
	public class GridRowValidationEventArgs : EventArgs
	{
		public GridRowValidationEventArgs(object row, int rowHandle)
		{
			Row = row;
			RowHandle = rowHandle;
			IsValid = true;
		}

		public object Row { get; }

		public int RowHandle { get; }

		public bool IsValid { get; set; }

		public object ErrorContent { get; set; }
	}
}
