// Stand-in for DevExpress.Xpf.Ribbon.RibbonPage: a tab (Caption) of groups laid out in a row.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace DevExpress.Xpf.Ribbon
{
	[ContentProperty(nameof(Groups))]
	public class RibbonPage : TabItem
	{
		public RibbonPage()
		{
			ItemsControl groups = new ItemsControl { ItemsSource = Groups };
			// Groups never shrink or collapse when space runs short, unlike the DevExpress ribbon.
			groups.ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(StackPanel)));
			groups.ItemsPanel.VisualTree.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
			Content = groups;
		}

		public ObservableCollection<RibbonPageGroup> Groups { get; } = new ObservableCollection<RibbonPageGroup>();

		public string Caption
		{
			get { return Header as string; }
			set { Header = value; }
		}

		public new bool IsVisible
		{
			get { return Visibility == Visibility.Visible; }
			set { Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
		}
	}
}
