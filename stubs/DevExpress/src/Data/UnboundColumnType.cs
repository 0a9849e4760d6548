// Stand-in for DevExpress.Data.UnboundColumnType: the value type of a column the grid asks its owner for.
namespace DevExpress.Data
{
	public enum UnboundColumnType
	{
		Bound,
		Integer,
		Decimal,
		DateTime,
		String,
		Boolean,
		Object
	}
}
