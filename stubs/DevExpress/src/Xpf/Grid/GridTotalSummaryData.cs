// Stand-in for DevExpress.Xpf.Grid.GridTotalSummaryData: the computed value of a total summary item.
namespace DevExpress.Xpf.Grid
{
	public class GridTotalSummaryData
	{
		public GridTotalSummaryData(GridSummaryItem item, object value)
		{
			Item = item;
			Value = value;
		}

		public GridSummaryItem Item { get; }

		public object Value { get; }
	}
}
