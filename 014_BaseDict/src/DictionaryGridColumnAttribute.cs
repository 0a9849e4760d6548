/*
 * Grid column settings for one property. Unset fields default to visible, width 50, no sort, no
 * editor, VisibleIndex -1 and a Like filter.
 */
using System;

namespace BaseDict
{
	[AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = true)]
	public class DictionaryGridColumnAttribute : Attribute
	{
		public string Name;

		public double Width;

		public bool DefaultVisible;

		public GridColumnEditor ColumnEditor;

		public int VisibleIndex;

		public GridColumnSort Sort;

		public GridColumnFilter ColumnFilter;

		public DictionaryGridColumnAttribute()
		{
			DefaultVisible = true;
			Width = 50.0;
			Sort = GridColumnSort.None;
			ColumnEditor = GridColumnEditor.None;
			VisibleIndex = -1;
			ColumnFilter = GridColumnFilter.Like;
		}
	}
}
