// Stand-in for DevExpress.Xpf.Bars.BarManager: its bars (Bars) are shown in a row above its content.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Bars
{
	public partial class BarManager
	{
		private ObservableCollection<Bar> fBars;

		public ObservableCollection<Bar> Bars
		{
			get
			{
				if (fBars == null)
				{
					fBars = new ObservableCollection<Bar>();
					// Every bar is docked on top, and DockInfo.ContainerType, which DevExpress
					// honors, is ignored.
					FrameworkElementFactory dock = new FrameworkElementFactory(typeof(DockPanel));
					FrameworkElementFactory bars = new FrameworkElementFactory(typeof(ItemsControl));
					bars.SetValue(DockPanel.DockProperty, Dock.Top);
					bars.SetValue(ItemsControl.ItemsSourceProperty, fBars);
					dock.AppendChild(bars);
					dock.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter)));
					Template = new ControlTemplate(typeof(BarManager)) { VisualTree = dock };
				}
				return fBars;
			}
		}
	}
}
