// Stand-in for DevExpress.Xpf.Grid.AutoGenerateColumnsMode: AddNew adds a column per row property beside the declared ones.
namespace DevExpress.Xpf.Grid
{
	public enum AutoGenerateColumnsMode
	{
		None,
		AddNew,
		KeepOld,
		RemoveOld
	}
}
