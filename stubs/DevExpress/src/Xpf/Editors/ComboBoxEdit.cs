// Stand-in for DevExpress.Xpf.Editors.ComboBoxEdit: a WPF ComboBox whose selected item is kept equal to EditValue.
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DevExpress.Xpf.Editors
{
	[System.Windows.Markup.ContentProperty("Items")]
	public partial class ComboBoxEdit : BaseEdit
	{
		private readonly ComboBox fComboBox = new ComboBox();

		public ComboBoxEdit()
		{
			AddVisualChild(fComboBox);
			AddLogicalChild(fComboBox);
			fComboBox.DropDownOpened += delegate
			{
				OpenPopupEventArgs args = new OpenPopupEventArgs();
				PopupOpening?.Invoke(this, args);
				if (args.Cancel)
				{
					fComboBox.IsDropDownOpen = false;
				}
			};
			fComboBox.SelectionChanged += delegate
			{
				EditValue = string.IsNullOrEmpty(ValueMember) ? fComboBox.SelectedItem : fComboBox.SelectedValue;
				SelectedIndexChanged?.Invoke(this, new RoutedEventArgs());
			};
		}

		public event RoutedEventHandler SelectedIndexChanged;

		/// <summary>Raised before the drop-down opens; Cancel keeps it closed.</summary>
		public event OpenPopupEventHandler PopupOpening;

		/// <summary>Extra buttons (kept, not drawn).</summary>
		public System.Collections.ObjectModel.Collection<ButtonInfo> Buttons { get; } = new System.Collections.ObjectModel.Collection<ButtonInfo>();

		/// <summary>Kept only: the stand-in draws a plain combo box.</summary>
		public BaseEditStyleSettings StyleSettings { get; set; }

		/// <summary>Kept only: the stand-in shows the selected item when not editable.</summary>
		public ControlTemplate EditNonEditableTemplate { get; set; }

		/// <summary>Kept only; the selected item shows as text.</summary>
		public bool ApplyItemTemplateToSelectedItem { get; set; }

		/// <summary>Kept only; typed text does not complete an item.</summary>
		public bool AutoComplete { get; set; }

		/// <summary>The template of the items in the list.</summary>
		public DataTemplate ItemTemplate
		{
			get { return fComboBox.ItemTemplate; }
			set { fComboBox.ItemTemplate = value; }
		}

		/// <summary>The checked items (with CheckedComboBoxStyleSettings); the stand-in only keeps them.</summary>
		public System.Collections.Generic.List<object> SelectedItems { get; } = new System.Collections.Generic.List<object>();

		public bool IsPopupOpen
		{
			get { return fComboBox.IsDropDownOpen; }
			set { fComboBox.IsDropDownOpen = value; }
		}

		/// <summary>The text shown in the box.</summary>
		public string Text
		{
			get { return fComboBox.Text; }
			set { fComboBox.Text = value; }
		}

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

		private ListItemCollection fItems;

		public ListItemCollection Items
		{
			get { return fItems ?? (fItems = new ListItemCollection(fComboBox.Items)); }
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

		/// <summary>The text shown for the selected item.</summary>
		public string DisplayText
		{
			get { return fComboBox.Text; }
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
