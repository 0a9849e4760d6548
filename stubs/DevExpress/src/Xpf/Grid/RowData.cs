// Stand-in for DevExpress.Xpf.Grid.RowData: the data object shown by a grid row.
namespace DevExpress.Xpf.Grid
{
	public class RowData
	{
		public RowData(object row)
		{
			Row = row;
		}

		public object Row { get; private set; }

		/// <summary>The row's handle (-1 when not known).</summary>
		public RowHandle RowHandle { get; set; } = new RowHandle(-1);
	}
}
