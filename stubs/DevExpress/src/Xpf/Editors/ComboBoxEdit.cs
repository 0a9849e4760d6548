// Stand-in for DevExpress.Xpf.Editors.ComboBoxEdit: a WPF ComboBox whose selected item is kept equal to EditValue.
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DevExpress.Xpf.Editors
{
	public class ComboBoxEdit : BaseEdit
	{
		private readonly ComboBox fComboBox = new ComboBox();

		public ComboBoxEdit()
		{
			AddVisualChild(fComboBox);
			AddLogicalChild(fComboBox);
			fComboBox.SelectionChanged += delegate
			{
				EditValue = string.IsNullOrEmpty(ValueMember) ? fComboBox.SelectedItem : fComboBox.SelectedValue;
				SelectedIndexChanged?.Invoke(this, new RoutedEventArgs());
			};
		}

		public event RoutedEventHandler SelectedIndexChanged;

		/// <summary>Extra buttons (kept, not drawn).</summary>
		public System.Collections.ObjectModel.Collection<ButtonInfo> Buttons { get; } = new System.Collections.ObjectModel.Collection<ButtonInfo>();

		private int fSelectedIndex = -1;

		/// <summary>The item property shown.</summary>
		public string DisplayMember
		{
			get { return fComboBox.DisplayMemberPath; }
			set { fComboBox.DisplayMemberPath = value; }
		}

		/// <summary>The item property that is the EditValue (the item itself when empty).</summary>
		public string ValueMember
		{
			get { return fComboBox.SelectedValuePath; }
			set { fComboBox.SelectedValuePath = value; }
		}

		/// <summary>A SelectedIndex set in XAML before the Items is applied once they are there.</summary>
		protected override void OnInitialized(System.EventArgs e)
		{
			base.OnInitialized(e);
			if (fSelectedIndex >= 0 && fSelectedIndex < fComboBox.Items.Count && fComboBox.SelectedIndex != fSelectedIndex)
			{
				fComboBox.SelectedIndex = fSelectedIndex;
			}
		}

		public IEnumerable ItemsSource
		{
			get { return fComboBox.ItemsSource; }
			set { fComboBox.ItemsSource = value; }
		}

		public ItemCollection Items
		{
			get { return fComboBox.Items; }
		}

		public object SelectedItem
		{
			get { return fComboBox.SelectedItem; }
			set { fComboBox.SelectedItem = value; }
		}

		public int SelectedIndex
		{
			get { return fComboBox.SelectedIndex; }
			set { fSelectedIndex = value; fComboBox.SelectedIndex = value; }
		}

		public bool IsTextEditable
		{
			get { return fComboBox.IsEditable; }
			set { fComboBox.IsEditable = value; }
		}

		protected override void OnEditValueChanged(object oldValue, object newValue)
		{
			if (!string.IsNullOrEmpty(ValueMember))
			{
				if (!Equals(fComboBox.SelectedValue, newValue))
				{
					fComboBox.SelectedValue = newValue;
				}
			}
			else if (!Equals(fComboBox.SelectedItem, newValue))
			{
				fComboBox.SelectedItem = newValue;
			}
		}

		protected override int VisualChildrenCount
		{
			get { return 1; }
		}

		protected override Visual GetVisualChild(int index)
		{
			return fComboBox;
		}

		protected override Size MeasureOverride(Size constraint)
		{
			fComboBox.Measure(constraint);
			return fComboBox.DesiredSize;
		}

		protected override Size ArrangeOverride(Size arrangeBounds)
		{
			fComboBox.Arrange(new Rect(arrangeBounds));
			return arrangeBounds;
		}
	}
}
