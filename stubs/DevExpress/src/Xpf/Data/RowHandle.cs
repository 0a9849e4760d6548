// Stand-in for DevExpress.Xpf.Data.RowHandle: the handle (index) of a grid row.
namespace DevExpress.Xpf.Data
{
	public class RowHandle
	{
		public RowHandle(int value)
		{
			Value = value;
		}

		public int Value { get; }
	}
}
