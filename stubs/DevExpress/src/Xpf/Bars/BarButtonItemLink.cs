// Stand-in for DevExpress.Xpf.Bars.BarButtonItemLink: a button showing the BarButtonItem named BarItemName and clicking it.
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Bars
{
	public class BarButtonItemLink : Button
	{
		private BarButtonItem fItem;

		public BarButtonItemLink()
		{
			Margin = new Thickness(2);
			Loaded += delegate { Attach(); };
			Click += delegate { fItem?.PerformClick(); };
		}

		public string BarItemName { get; set; }

		private void Attach()
		{
			if (fItem != null)
			{
				return;
			}
			fItem = BarManager.Of(this)?.FindItem(BarItemName) as BarButtonItem;
			if (fItem == null)
			{
				return;
			}
			// Content is copied once; unlike DevExpress, later changes to the item's Content are
			// not shown.
			Content = fItem.Content;
			Visibility = fItem.IsVisible ? Visibility.Visible : Visibility.Collapsed;
			DependencyPropertyDescriptor.FromProperty(BarItem.IsVisibleProperty, typeof(BarItem)).AddValueChanged(fItem, delegate
			{
				Visibility = fItem.IsVisible ? Visibility.Visible : Visibility.Collapsed;
			});
		}
	}
}
