// Stand-in for DevExpress.Xpf.Grid.CustomColumnDisplayTextEventArgs: the cell's column, value and the text to show.
using System;

namespace DevExpress.Xpf.Grid
{
	public class CustomColumnDisplayTextEventArgs : EventArgs
	{
		public CustomColumnDisplayTextEventArgs(GridColumn column, object value, string displayText)
		{
			Column = column;
			Value = value;
			DisplayText = displayText;
		}

		public GridColumn Column { get; }

		public object Value { get; }

		public string DisplayText { get; set; }
	}
}
