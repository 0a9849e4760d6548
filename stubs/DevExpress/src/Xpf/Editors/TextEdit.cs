// Stand-in for DevExpress.Xpf.Editors.TextEdit: a WPF TextBox whose text is kept equal to EditValue.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace DevExpress.Xpf.Editors
{
	public class TextEdit : BaseEdit
	{
		public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(TextEdit),
			new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((TextEdit)d).OnTextChanged((string)e.NewValue)));

		public TextEdit()
		{
			FrameworkElementFactory textBox = new FrameworkElementFactory(typeof(TextBox));
			textBox.SetBinding(TextBox.TextProperty, new Binding("Text")
			{
				RelativeSource = RelativeSource.TemplatedParent,
				Mode = BindingMode.TwoWay,
				UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
			});
			Template = new ControlTemplate(typeof(TextEdit)) { VisualTree = textBox };
		}

		public string Text
		{
			get { return (string)GetValue(TextProperty); }
			set { SetValue(TextProperty, value); }
		}

		protected override void OnEditValueChanged(object oldValue, object newValue)
		{
			string text = newValue?.ToString() ?? string.Empty;
			if (Text != text)
			{
				Text = text;
			}
		}

		private void OnTextChanged(string text)
		{
			if ((EditValue?.ToString() ?? string.Empty) != (text ?? string.Empty))
			{
				EditValue = text;
			}
		}
	}
}
