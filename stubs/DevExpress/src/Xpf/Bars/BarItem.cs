// Stand-in for DevExpress.Xpf.Bars.BarItem: an item of a bar or ribbon with its content and visibility.
using System.Windows;

namespace DevExpress.Xpf.Bars
{
	public partial class BarItem : FrameworkContentElement
	{
		public static readonly DependencyProperty IsVisibleProperty =
			DependencyProperty.Register(nameof(IsVisible), typeof(bool), typeof(BarItem), new PropertyMetadata(true));

		public static readonly DependencyProperty ContentProperty =
			DependencyProperty.Register(nameof(Content), typeof(object), typeof(BarItem));

		public static readonly DependencyProperty ContentTemplateProperty =
			DependencyProperty.Register(nameof(ContentTemplate), typeof(DataTemplate), typeof(BarItem));

		public bool IsVisible
		{
			get => (bool)GetValue(IsVisibleProperty);
			set => SetValue(IsVisibleProperty, value);
		}

		public object Content
		{
			get => GetValue(ContentProperty);
			set => SetValue(ContentProperty, value);
		}

		// The item's hint (shown by the ribbon's super tip).
		public object Hint { get; set; }

		// The item's small and large images.
		public System.Windows.Media.ImageSource Glyph { get; set; }

		public System.Windows.Media.ImageSource LargeGlyph { get; set; }

		public DataTemplate ContentTemplate
		{
			get => (DataTemplate)GetValue(ContentTemplateProperty);
			set => SetValue(ContentTemplateProperty, value);
		}
	}
}
