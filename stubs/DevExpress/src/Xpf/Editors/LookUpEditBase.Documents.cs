// Stand-in for DevExpress.Xpf.Editors.LookUpEditBase.SelectedIndexProperty: the selected position as a bindable property of the combo editors.
using System.Windows;

namespace DevExpress.Xpf.Editors
{
	public partial class LookUpEditBase
	{
		public static readonly DependencyProperty SelectedIndexProperty = DependencyProperty.Register("SelectedIndex", typeof(int), typeof(ComboBoxEdit),
			new FrameworkPropertyMetadata(-1, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, SelectedIndexPropertyChanged));

		private static void SelectedIndexPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ComboBoxEdit combo = (ComboBoxEdit)d;
			// The user's choice flows back into the property (and its binding source).
			combo.SelectedIndexChanged -= Combo_SelectedIndexChanged;
			combo.SelectedIndexChanged += Combo_SelectedIndexChanged;
			if (combo.SelectedIndex != (int)e.NewValue)
				combo.SelectedIndex = (int)e.NewValue;
		}

		private static void Combo_SelectedIndexChanged(object sender, RoutedEventArgs e)
		{
			ComboBoxEdit combo = (ComboBoxEdit)sender;
			combo.SetCurrentValue(SelectedIndexProperty, combo.SelectedIndex);
		}
	}
}
