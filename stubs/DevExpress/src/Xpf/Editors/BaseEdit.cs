// Stand-in for DevExpress.Xpf.Editors.BaseEdit: a control with a two-way EditValue.
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Editors
{
	public class BaseEdit : Control
	{
		public static readonly DependencyProperty EditValueProperty = DependencyProperty.Register("EditValue", typeof(object), typeof(BaseEdit),
			new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((BaseEdit)d).OnEditValueChanged(e.OldValue, e.NewValue)));

		public object EditValue
		{
			get { return GetValue(EditValueProperty); }
			set { SetValue(EditValueProperty, value); }
		}

		protected virtual void OnEditValueChanged(object oldValue, object newValue)
		{
		}
	}
}
