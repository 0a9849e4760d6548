// Stand-in for DevExpress.Xpf.Grid.GridColumn: pinning, smart and unbound flags, header alignment and wrapping (kept, not drawn by the stand-in).
using System.Windows;

namespace DevExpress.Xpf.Grid
{
	public partial class GridColumn
	{
		public FixedStyle Fixed { get; set; }

		public bool IsSmart { get; set; }

		public bool IsUnbound { get; set; }

		public TextWrapping TextWrapping { get; set; }

		public HorizontalAlignment HorizontalHeaderContentAlignment { get; set; }
	}
}
