// Stand-in for DevExpress.Xpf.Bars.BarButtonItem: a command of the bar manager, shown by its links as buttons.
namespace DevExpress.Xpf.Bars
{
	public class BarButtonItem : BarItem
	{
		public event ItemClickEventHandler ItemClick;

		public void PerformClick()
		{
			ItemClick?.Invoke(this, new ItemClickEventArgs(this));
		}
	}
}
