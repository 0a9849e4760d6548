// Stand-in for DevExpress.Xpf.Grid.GridRowValidationEventHandler.
namespace DevExpress.Xpf.Grid
{
	public delegate void GridRowValidationEventHandler(object sender, GridRowValidationEventArgs e);
}
