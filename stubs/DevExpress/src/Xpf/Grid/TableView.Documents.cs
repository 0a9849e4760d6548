// Stand-in for DevExpress.Xpf.Grid.TableView: ShowColumnHeaders (kept: the stand-in's grid always shows them) and the row-validation event (the stand-in's grid validates no rows, so it is not raised).
namespace DevExpress.Xpf.Grid
{
	public partial class TableView
	{
		public bool ShowColumnHeaders { get; set; } = true;

		public event GridRowValidationEventHandler ValidateRow;
	}
}
