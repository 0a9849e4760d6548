// Stand-in for DevExpress.Xpf.Grid.DataViewBase (members of the payment windows).
using System.Linq;
using System.Windows.Controls;

namespace DevExpress.Xpf.Grid
{
	public partial class DataViewBase
	{
		/// <summary>Kept only: the stand-in has no search panel (SearchString filters the rows).</summary>
		public ShowSearchPanelMode ShowSearchPanelMode { get; set; }

		/// <summary>
		/// The WPF DataGrid that shows the rows.
		/// </summary>
		internal DataGrid ShownGrid
		{
			get { return fDataGrid; }
		}

		/// <summary>
		/// Opens the editor of the focused cell.
		/// </summary>
		public void ShowEditor()
		{
			if (fDataGrid.CurrentCell.Column == null && fDataGrid.SelectedItem != null && fDataGrid.Columns.Count > 0)
			{
				fDataGrid.CurrentCell = new DataGridCellInfo(fDataGrid.SelectedItem, fDataGrid.Columns.FirstOrDefault(c => !c.IsReadOnly) ?? fDataGrid.Columns[0]);
			}
			fDataGrid.BeginEdit();
		}

		/// <summary>
		/// The grid column a DataGrid column shows.
		/// </summary>
		internal GridColumn ColumnOf(DataGridColumn shown)
		{
			return Grid?.Columns.FirstOrDefault(c => c.ShownColumn == shown);
		}
	}
}
