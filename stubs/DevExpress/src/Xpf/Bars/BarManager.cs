// Stand-in for DevExpress.Xpf.Bars.BarManager: holds the bar items (Items) that links inside its content show by name.
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DevExpress.Xpf.Bars
{
	public partial class BarManager : ContentControl
	{
		public ObservableCollection<BarItem> Items { get; } = new ObservableCollection<BarItem>();

		public BarItem FindItem(string name)
		{
			return Items.FirstOrDefault(i => i.Name == name);
		}

		/// <summary>
		/// The bar manager around an element of its content, or null.
		/// </summary>
		public static BarManager Of(DependencyObject element)
		{
			while (element != null && !(element is BarManager))
			{
				element = element is Visual ? VisualTreeHelper.GetParent(element) ?? LogicalTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element);
			}
			return (BarManager)element;
		}
	}
}
