// Stand-in for DevExpress.Xpf.Editors.ButtonEdit: a TextEdit with a "..." button on the right that raises DefaultButtonClick.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace DevExpress.Xpf.Editors
{
	public class ButtonEdit : TextEdit
	{
		public static readonly RoutedEvent DefaultButtonClickEvent = EventManager.RegisterRoutedEvent("DefaultButtonClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ButtonEdit));

		public static readonly DependencyProperty AllowDefaultButtonProperty = DependencyProperty.Register("AllowDefaultButton", typeof(bool), typeof(ButtonEdit), new PropertyMetadata(true));

		public static readonly DependencyProperty IsTextEditableProperty = DependencyProperty.Register("IsTextEditable", typeof(bool), typeof(ButtonEdit), new PropertyMetadata(true));

		public ButtonEdit()
		{
			FrameworkElementFactory panel = new FrameworkElementFactory(typeof(DockPanel));
			FrameworkElementFactory button = new FrameworkElementFactory(typeof(Button));
			button.SetValue(DockPanel.DockProperty, Dock.Right);
			button.SetValue(ContentControl.ContentProperty, "...");
			button.SetValue(FrameworkElement.MinWidthProperty, 22.0);
			button.SetBinding(UIElement.VisibilityProperty, new Binding("AllowDefaultButton") { RelativeSource = RelativeSource.TemplatedParent, Converter = new BooleanToVisibilityConverter() });
			button.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler((s, e) =>
			{
				e.Handled = true;
				RaiseEvent(new RoutedEventArgs(DefaultButtonClickEvent, this));
			}));
			panel.AppendChild(button);
			FrameworkElementFactory textBox = new FrameworkElementFactory(typeof(TextBox));
			textBox.SetBinding(TextBox.TextProperty, new Binding("Text")
			{
				RelativeSource = RelativeSource.TemplatedParent,
				Mode = BindingMode.TwoWay,
				UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
			});
			textBox.SetBinding(TextBoxBase.IsReadOnlyProperty, new MultiBinding
			{
				Converter = new ReadOnlyConverter(),
				Bindings =
				{
					new Binding("IsReadOnly") { RelativeSource = RelativeSource.TemplatedParent },
					new Binding("IsTextEditable") { RelativeSource = RelativeSource.TemplatedParent }
				}
			});
			panel.AppendChild(textBox);
			// The template is set here as a local value, so a template from a style or theme
			// cannot replace it; in DevExpress the editor's look comes from its theme.
			Template = new ControlTemplate(typeof(ButtonEdit)) { VisualTree = panel };
		}

		public event RoutedEventHandler DefaultButtonClick
		{
			add { AddHandler(DefaultButtonClickEvent, value); }
			remove { RemoveHandler(DefaultButtonClickEvent, value); }
		}

		/// <summary>False hides the "..." button.</summary>
		public bool AllowDefaultButton
		{
			get { return (bool)GetValue(AllowDefaultButtonProperty); }
			set { SetValue(AllowDefaultButtonProperty, value); }
		}

		/// <summary>Extra buttons (kept; the stand-in does not draw them).</summary>
		public System.Collections.ObjectModel.Collection<ButtonInfo> Buttons { get; } = new System.Collections.ObjectModel.Collection<ButtonInfo>();

		/// <summary>False leaves only the button to change the value.</summary>
		public bool IsTextEditable
		{
			get { return (bool)GetValue(IsTextEditableProperty); }
			set { SetValue(IsTextEditableProperty, value); }
		}

		private class ReadOnlyConverter : IMultiValueConverter
		{
			public object Convert(object[] values, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
			{
				return values[0] is true || values[1] is false;
			}

			public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
			{
				return null;
			}
		}
	}
}
