// Stand-in for DevExpress.Xpf.Editors.ListItemCollection: the Items of a ComboBoxEdit (a CollectionBase), kept in the shown combo box's items.
using System.Collections;
using System.Windows.Controls;

namespace DevExpress.Xpf.Editors
{
	public class ListItemCollection : CollectionBase
	{
		private readonly ItemCollection fShown;

		public ListItemCollection(ItemCollection shown)
		{
			fShown = shown;
		}

		public object this[int index]
		{
			get { return List[index]; }
			set { List[index] = value; }
		}

		public int Add(object item)
		{
			return List.Add(item);
		}

		public void Insert(int index, object item)
		{
			List.Insert(index, item);
		}

		public void Remove(object item)
		{
			List.Remove(item);
		}

		public bool Contains(object item)
		{
			return List.Contains(item);
		}

		public int IndexOf(object item)
		{
			return List.IndexOf(item);
		}

		protected override void OnInsertComplete(int index, object value)
		{
			fShown.Insert(index, value);
		}

		protected override void OnRemoveComplete(int index, object value)
		{
			fShown.RemoveAt(index);
		}

		protected override void OnSetComplete(int index, object oldValue, object newValue)
		{
			fShown[index] = newValue;
		}

		protected override void OnClearComplete()
		{
			fShown.Clear();
		}
	}
}
