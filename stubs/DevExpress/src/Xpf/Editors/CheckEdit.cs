// Stand-in for DevExpress.Xpf.Editors.CheckEdit: a WPF CheckBox whose IsChecked is kept equal to EditValue.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace DevExpress.Xpf.Editors
{
	public class CheckEdit : BaseEdit
	{
		public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool?), typeof(CheckEdit),
			new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((CheckEdit)d).OnIsCheckedChanged((bool?)e.NewValue)));

		public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(object), typeof(CheckEdit));

		public CheckEdit()
		{
			FrameworkElementFactory checkBox = new FrameworkElementFactory(typeof(CheckBox));
			checkBox.SetBinding(CheckBox.IsCheckedProperty, new Binding("IsChecked") { RelativeSource = RelativeSource.TemplatedParent, Mode = BindingMode.TwoWay });
			checkBox.SetBinding(ContentControl.ContentProperty, new Binding("Content") { RelativeSource = RelativeSource.TemplatedParent });
			// The inner CheckBox template is a local value, so a style or theme template does not
			// replace it; DevExpress gives CheckEdit its look from the theme.
			Template = new ControlTemplate(typeof(CheckEdit)) { VisualTree = checkBox };
			EditValue = false;
		}

		public bool? IsChecked
		{
			get { return (bool?)GetValue(IsCheckedProperty); }
			set { SetValue(IsCheckedProperty, value); }
		}

		public object Content
		{
			get { return GetValue(ContentProperty); }
			set { SetValue(ContentProperty, value); }
		}

		protected override void OnEditValueChanged(object oldValue, object newValue)
		{
			bool? isChecked = newValue as bool?;
			if (IsChecked != isChecked)
			{
				IsChecked = isChecked;
			}
		}

		/// <summary>Raised when the box becomes checked.</summary>
		public event RoutedEventHandler Checked;

		private void OnIsCheckedChanged(bool? isChecked)
		{
			if (isChecked == true)
			{
				Checked?.Invoke(this, new RoutedEventArgs());
			}
			if (!Equals(EditValue as bool?, isChecked))
			{
				EditValue = isChecked;
			}
		}
	}
}
