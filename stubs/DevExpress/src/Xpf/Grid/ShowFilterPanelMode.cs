// Stand-in for DevExpress.Xpf.Grid.ShowFilterPanelMode (the stand-in grid draws no filter panel).
namespace DevExpress.Xpf.Grid
{
	public enum ShowFilterPanelMode
	{
		Default,
		ShowAlways,
		Never,
		Always = ShowAlways
	}
}
