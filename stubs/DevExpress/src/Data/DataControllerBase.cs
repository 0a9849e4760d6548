// Stand-in for DevExpress.Data.DataControllerBase: the handle that points at no row.
namespace DevExpress.Data
{
	public class DataControllerBase
	{
		public const int InvalidRow = int.MinValue;
	}
}
