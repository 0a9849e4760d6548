// Stand-in for DevExpress.Xpf.Grid.TableViewHitInfo: which row an element of the view belongs to.
namespace DevExpress.Xpf.Grid
{
	public class TableViewHitInfo
	{
		public TableViewHitInfo(int rowHandle)
		{
			RowHandle = rowHandle;
		}

		/// <summary>The row's position among the shown rows; negative outside data rows.</summary>
		public int RowHandle { get; private set; }

		/// <summary>The column of the cell hit, or null.</summary>
		public GridColumn Column { get; internal set; }

		/// <summary>A cell of a data row was hit.</summary>
		public bool InRowCell
		{
			get { return RowHandle >= 0 && Column != null; }
		}

		/// <summary>The stand-in tells a data row (its cell) from anything else.</summary>
		public TableViewHitTest HitTest
		{
			get { return RowHandle >= 0 ? TableViewHitTest.RowCell : TableViewHitTest.None; }
		}
	}
}
