// Stand-in for DevExpress.Data.SummaryItemType: how a summary item computes its value.
namespace DevExpress.Data
{
	public enum SummaryItemType
	{
		Sum,
		Min,
		Max,
		Count,
		Average,
		Custom,
		None
	}
}
