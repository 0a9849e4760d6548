// Stand-in for DevExpress.Xpf.Grid.RowHandle: a row's position among the shown rows.
namespace DevExpress.Xpf.Grid
{
	public class RowHandle
	{
		public RowHandle(int value)
		{
			Value = value;
		}

		public int Value { get; private set; }
	}
}
