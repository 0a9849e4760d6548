// Stand-in for DevExpress.Xpf.Grid.GridColumn (members of the payment windows).
using System.Collections.Generic;
using System.Windows;
using DevExpress.Utils;

namespace DevExpress.Xpf.Grid
{
	public partial class GridColumn
	{
		/// <summary>Kept only: the stand-in's headers show the Header text.</summary>
		public DataTemplate HeaderTemplate { get; set; }

		/// <summary>Kept only: the stand-in's column widths are set by Width.</summary>
		public DefaultBoolean AllowResizing { get; set; }

		/// <summary>Kept only: the stand-in keeps the columns in their order.</summary>
		public DefaultBoolean AllowMoving { get; set; }

		/// <summary>
		/// The totals of the grid's TotalSummary items on this column's field, computed from the shown rows when read.
		/// </summary>
		public IList<GridTotalSummaryData> TotalSummaries
		{
			get { return Owner == null ? new List<GridTotalSummaryData>() : Owner.TotalsOf(this); }
		}
	}
}
