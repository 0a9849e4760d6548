// Stand-in for DevExpress.Xpf.Grid.ShowSearchPanelMode.
namespace DevExpress.Xpf.Grid
{
	public enum ShowSearchPanelMode
	{
		Default,
		Always,
		Never
	}
}
