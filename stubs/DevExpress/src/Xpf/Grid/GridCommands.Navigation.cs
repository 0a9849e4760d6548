// Stand-in for DevExpress.Xpf.Grid.GridCommands: the first-row and next-cell commands.
using System;
using System.Windows.Input;

namespace DevExpress.Xpf.Grid
{
	public static partial class GridCommands
	{
		/// <summary>Focuses the first row of the view that holds the keyboard focus.</summary>
		public static readonly RoutedCommand MoveFirstRow = Register("MoveFirstRow", v => v.MoveFirstRow());

		/// <summary>Focuses the next cell (after the row's last cell, the first cell of the next row).</summary>
		public static readonly RoutedCommand MoveNextCell = Register("MoveNextCell", v => v.MoveNextCell());

		private static RoutedCommand Register(string name, Action<DataViewBase> action)
		{
			RoutedCommand command = new RoutedCommand(name, typeof(GridCommands));
			CommandManager.RegisterClassCommandBinding(typeof(DataViewBase), new CommandBinding(command, (s, e) => action((DataViewBase)s)));
			return command;
		}
	}
}
