// Stand-in for DevExpress.Xpf.Data.RowTypeDescriptor: the row a grid cell belongs to, by its handle.
namespace DevExpress.Xpf.Data
{
	public class RowTypeDescriptor
	{
		public RowTypeDescriptor(RowHandle rowHandle)
		{
			RowHandle = rowHandle;
		}

		public RowHandle RowHandle { get; }
	}
}
