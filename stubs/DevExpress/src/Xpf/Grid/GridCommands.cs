// Stand-in for DevExpress.Xpf.Grid.GridCommands: the grid commands the views handle.
using System.Windows.Input;

namespace DevExpress.Xpf.Grid
{
	public static partial class GridCommands
	{
		/// <summary>Focuses the next row of the view that holds the keyboard focus.</summary>
		public static readonly RoutedCommand MoveNextRow = new RoutedCommand("MoveNextRow", typeof(GridCommands));

		static GridCommands()
		{
			CommandManager.RegisterClassCommandBinding(typeof(DataViewBase), new CommandBinding(MoveNextRow, (s, e) => ((DataViewBase)s).MoveNextRow()));
		}
	}
}
