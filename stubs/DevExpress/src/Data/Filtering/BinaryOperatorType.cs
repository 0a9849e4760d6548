// Stand-in for DevExpress.Data.Filtering.BinaryOperatorType: the comparison of a BinaryOperator.
namespace DevExpress.Data.Filtering
{
	public enum BinaryOperatorType
	{
		Equal,
		NotEqual,
		Greater,
		Less,
		LessOrEqual,
		GreaterOrEqual
	}
}
