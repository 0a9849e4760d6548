// Stand-in for DevExpress.Xpf.Ribbon.RibbonStatusBarControl: a status line showing its left item links in a row.
using System.Collections.ObjectModel;
using System.Windows.Controls;

namespace DevExpress.Xpf.Ribbon
{
	public class RibbonStatusBarControl : ContentControl
	{
		public RibbonStatusBarControl()
		{
			ItemsControl links = new ItemsControl { ItemsSource = LeftItemLinks };
			links.ItemsPanel = new ItemsPanelTemplate(new System.Windows.FrameworkElementFactory(typeof(StackPanel)));
			links.ItemsPanel.VisualTree.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
			Content = links;
		}

		public ObservableCollection<object> LeftItemLinks { get; } = new ObservableCollection<object>();

		/// <summary>
		/// Stored only: right links are never shown, unlike DevExpress, which shows them.
		/// </summary>
		public ObservableCollection<object> RightItemLinks { get; } = new ObservableCollection<object>();
	}
}
