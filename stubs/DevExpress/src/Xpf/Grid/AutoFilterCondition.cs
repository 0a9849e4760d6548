// Stand-in for DevExpress.Xpf.Grid.AutoFilterCondition: how a column's AutoFilterValue matches.
namespace DevExpress.Xpf.Grid
{
	public enum AutoFilterCondition
	{
		Default,
		Like,
		Equals,
		Contains
	}
}
