// Stand-in for DevExpress.Xpf.Editors.LookUpEditBase: ItemsSource as a dependency property, so the choices can be bound.
using System.Collections;
using System.Windows;

namespace DevExpress.Xpf.Editors
{
	public partial class LookUpEditBase
	{
		public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.RegisterAttached("ItemsSource", typeof(IEnumerable), typeof(LookUpEditBase),
			new PropertyMetadata(null, (d, e) =>
			{
				if (d is ComboBoxEdit edit)
				{
					edit.ItemsSource = (IEnumerable)e.NewValue;
				}
			}));
	}
}
