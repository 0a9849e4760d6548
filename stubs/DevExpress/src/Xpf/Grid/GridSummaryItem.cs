// Stand-in for DevExpress.Xpf.Grid.GridSummaryItem: a total of one field of a GridControl's rows.
using DevExpress.Data;

namespace DevExpress.Xpf.Grid
{
	public class GridSummaryItem
	{
		public string FieldName { get; set; }

		public SummaryItemType SummaryType { get; set; }

		/// <summary>The format of the shown total, e.g. "0.##".</summary>
		public string DisplayFormat { get; set; }
	}
}
