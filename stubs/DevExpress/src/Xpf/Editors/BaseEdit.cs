// Stand-in for DevExpress.Xpf.Editors.BaseEdit: a control with a two-way EditValue.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DevExpress.Xpf.Editors
{
	public partial class BaseEdit : Control
	{
		public static readonly DependencyProperty EditValueProperty = DependencyProperty.Register("EditValue", typeof(object), typeof(BaseEdit),
			new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((BaseEdit)d).ChangeEditValue(e.OldValue, e.NewValue)));

		public object EditValue
		{
			get { return GetValue(EditValueProperty); }
			set { SetValue(EditValueProperty, value); }
		}

		/// <summary>
		/// The template of the editor's border; kept for the callers that swap it (no own look here).
		/// </summary>
		public static readonly DependencyProperty BorderTemplateProperty = DependencyProperty.Register("BorderTemplate", typeof(ControlTemplate), typeof(BaseEdit));

		public ControlTemplate BorderTemplate
		{
			get { return (ControlTemplate)GetValue(BorderTemplateProperty); }
			set { SetValue(BorderTemplateProperty, value); }
		}

		protected virtual void OnEditValueChanged(object oldValue, object newValue)
		{
		}

		/// <summary>
		/// Selects the whole text of the text box inside the editor's template, if it has one.
		/// </summary>
		public void SelectAll()
		{
			if (VisualTreeHelper.GetChildrenCount(this) > 0 && VisualTreeHelper.GetChild(this, 0) is System.Windows.Controls.Primitives.TextBoxBase box)
				box.SelectAll();
		}

		public static readonly RoutedEvent EditValueChangedEvent = EventManager.RegisterRoutedEvent("EditValueChanged", RoutingStrategy.Direct, typeof(EditValueChangedEventHandler), typeof(BaseEdit));
		public static readonly RoutedEvent EditValueChangingEvent = EventManager.RegisterRoutedEvent("EditValueChanging", RoutingStrategy.Direct, typeof(EditValueChangingEventHandler), typeof(BaseEdit));
		public static readonly RoutedEvent ValidateEvent = EventManager.RegisterRoutedEvent("Validate", RoutingStrategy.Direct, typeof(ValidationEventHandler), typeof(BaseEdit));

		public event EditValueChangedEventHandler EditValueChanged
		{
			add { AddHandler(EditValueChangedEvent, value); }
			remove { RemoveHandler(EditValueChangedEvent, value); }
		}

		public event EditValueChangingEventHandler EditValueChanging
		{
			add { AddHandler(EditValueChangingEvent, value); }
			remove { RemoveHandler(EditValueChangingEvent, value); }
		}

		public event ValidationEventHandler Validate
		{
			add { AddHandler(ValidateEvent, value); }
			remove { RemoveHandler(ValidateEvent, value); }
		}

		// A change a Changing handler cancels is undone; otherwise it is validated, shown and announced.
		private void ChangeEditValue(object oldValue, object newValue)
		{
			EditValueChangingEventArgs changing = new EditValueChangingEventArgs(oldValue, newValue) { RoutedEvent = EditValueChangingEvent };
			RaiseEvent(changing);
			if (changing.IsCancel)
			{
				EditValue = oldValue;
				return;
			}
			RaiseEvent(new ValidationEventArgs(newValue) { RoutedEvent = ValidateEvent });
			OnEditValueChanged(oldValue, newValue);
			RaiseEvent(new EditValueChangedEventArgs(oldValue, newValue) { RoutedEvent = EditValueChangedEvent });
		}
	}
}
