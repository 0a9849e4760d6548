// Stand-in for DevExpress.Xpf.Grid.GridColumnCollection: the columns of a GridControl, found by field name.
using System.Collections.ObjectModel;
using System.Linq;

namespace DevExpress.Xpf.Grid
{
	public class GridColumnCollection : ObservableCollection<GridColumn>
	{
		private readonly GridControl fOwner;

		public GridColumnCollection(GridControl owner)
		{
			fOwner = owner;
		}

		/// <summary>
		/// The column showing the field, or null.
		/// </summary>
		public GridColumn this[string fieldName]
		{
			get { return this.FirstOrDefault(c => c.FieldName == fieldName); }
		}

		protected override void InsertItem(int index, GridColumn item)
		{
			item.Owner = fOwner;
			base.InsertItem(index, item);
			fOwner.RefreshData();
		}

		protected override void SetItem(int index, GridColumn item)
		{
			item.Owner = fOwner;
			base.SetItem(index, item);
			fOwner.RefreshData();
		}

		protected override void RemoveItem(int index)
		{
			this[index].Owner = null;
			base.RemoveItem(index);
			fOwner.RefreshData();
		}

		protected override void ClearItems()
		{
			foreach (GridColumn column in this)
			{
				column.Owner = null;
			}
			base.ClearItems();
			fOwner.RefreshData();
		}
	}
}
