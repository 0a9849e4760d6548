// Stand-in for DevExpress.Xpf.Grid.TableView.ShowColumnHeaders (kept: the stand-in's grid always shows them).
namespace DevExpress.Xpf.Grid
{
	public partial class TableView
	{
		public bool ShowColumnHeaders { get; set; } = true;
	}
}
