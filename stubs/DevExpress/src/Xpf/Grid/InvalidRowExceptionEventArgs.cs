// Stand-in for DevExpress.Xpf.Grid.InvalidRowExceptionEventArgs: a row failed its validation.
using System;

namespace DevExpress.Xpf.Grid
{
	public class InvalidRowExceptionEventArgs : EventArgs
	{
		public InvalidRowExceptionEventArgs(object row, int rowHandle, string errorText)
		{
			Row = row;
			RowHandle = rowHandle;
			ErrorText = errorText;
		}

		public object Row { get; }

		public int RowHandle { get; }

		public string ErrorText { get; set; }
	}
}
