// Stand-in for DevExpress.Xpf.Editors.Settings.ComboBoxEditSettings: a grid column's values shown by
// the DisplayMember of the ItemsSource item whose ValueMember equals the value.
using System.Collections;
using System.ComponentModel;

namespace DevExpress.Xpf.Editors.Settings
{
	public partial class ComboBoxEditSettings : BaseEditSettings
	{
		public string DisplayMember { get; set; }

		public string ValueMember { get; set; }

		public object ItemsSource { get; set; }

		/// <summary>
		/// The display text of the item with this value; the value itself when no item matches.
		/// </summary>
		internal object GetDisplayValue(object value)
		{
			IEnumerable items = ItemsSource as IEnumerable;
			if (items == null || string.IsNullOrEmpty(DisplayMember))
			{
				return value;
			}
			foreach (object item in items)
			{
				object itemValue = string.IsNullOrEmpty(ValueMember) ? item : TypeDescriptor.GetProperties(item).Find(ValueMember, false)?.GetValue(item);
				if (Equals(itemValue, value))
				{
					return TypeDescriptor.GetProperties(item).Find(DisplayMember, false)?.GetValue(item);
				}
			}
			return value;
		}
	}
}
