// Stand-in for DevExpress.Xpf.Editors.TextEdit: a WPF TextBox whose text is kept equal to EditValue.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace DevExpress.Xpf.Editors
{
	public class TextEdit : TextEditBase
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
			textBox.SetBinding(TextBox.MaxLengthProperty, new Binding("MaxLength") { RelativeSource = RelativeSource.TemplatedParent });
			textBox.SetBinding(TextBoxBase.IsReadOnlyProperty, new Binding("IsReadOnly") { RelativeSource = RelativeSource.TemplatedParent });
			textBox.SetBinding(TextBox.TextWrappingProperty, new Binding("TextWrapping") { RelativeSource = RelativeSource.TemplatedParent });
			textBox.SetBinding(TextBoxBase.AcceptsReturnProperty, new Binding("AcceptsReturn") { RelativeSource = RelativeSource.TemplatedParent });
			textBox.SetBinding(TextBox.CharacterCasingProperty, new Binding("CharacterCasing") { RelativeSource = RelativeSource.TemplatedParent });
			Template = new ControlTemplate(typeof(TextEdit)) { VisualTree = textBox };
		}

		/// <summary>Raised before the value is spun; the stand-in does not spin values, so it never raises it.</summary>
		public event SpinEventHandler Spin;

		/// <summary>Text shown while the editor is empty (kept, not drawn, by the stand-in).</summary>
		public string NullText { get; set; }

		/// <summary>Format of the shown value, e.g. "N0" (kept, not applied, by the stand-in).</summary>
		public string DisplayFormatString { get; set; }

		public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(TextEdit));

		public bool IsReadOnly
		{
			get { return (bool)GetValue(IsReadOnlyProperty); }
			set { SetValue(IsReadOnlyProperty, value); }
		}

		public string Text
		{
			get { return (string)GetValue(TextProperty); }
			set { SetValue(TextProperty, value); }
		}

		public static readonly DependencyProperty TextWrappingProperty = DependencyProperty.Register("TextWrapping", typeof(TextWrapping), typeof(TextEdit), new PropertyMetadata(TextWrapping.NoWrap));

		public TextWrapping TextWrapping
		{
			get { return (TextWrapping)GetValue(TextWrappingProperty); }
			set { SetValue(TextWrappingProperty, value); }
		}

		public static readonly DependencyProperty AcceptsReturnProperty = DependencyProperty.Register("AcceptsReturn", typeof(bool), typeof(TextEdit));

		/// <summary>Enter types a new line instead of going to the default button.</summary>
		public bool AcceptsReturn
		{
			get { return (bool)GetValue(AcceptsReturnProperty); }
			set { SetValue(AcceptsReturnProperty, value); }
		}

		public static readonly DependencyProperty MaxLengthProperty = DependencyProperty.Register("MaxLength", typeof(int), typeof(TextEdit));

		/// <summary>The most characters that can be typed; 0 for no limit.</summary>
		public int MaxLength
		{
			get { return (int)GetValue(MaxLengthProperty); }
			set { SetValue(MaxLengthProperty, value); }
		}

		public static readonly DependencyProperty CharacterCasingProperty = DependencyProperty.Register("CharacterCasing", typeof(CharacterCasing), typeof(TextEdit), new PropertyMetadata(CharacterCasing.Normal));

		/// <summary>Case of the typed letters (upper, lower or as typed).</summary>
		public CharacterCasing CharacterCasing
		{
			get { return (CharacterCasing)GetValue(CharacterCasingProperty); }
			set { SetValue(CharacterCasingProperty, value); }
		}

		/// <summary>Kept only; no mask is applied to the typed text.</summary>
		public MaskType MaskType { get; set; }

		/// <summary>Kept only, like MaskType.</summary>
		public string Mask { get; set; }

		/// <summary>Kept only; no length counter is drawn.</summary>
		public bool ShowMaxLength { get; set; }

		/// <summary>
		/// Selects the whole text of the inner box.
		/// </summary>
		public void SelectAll()
		{
			ApplyTemplate();
			if (System.Windows.Media.VisualTreeHelper.GetChildrenCount(this) > 0 && System.Windows.Media.VisualTreeHelper.GetChild(this, 0) is TextBox textBox)
			{
				textBox.SelectAll();
			}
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
