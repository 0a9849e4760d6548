// Stand-in for DevExpress.Xpf.Grid.GridColumn: one column of a GridControl, shown as a WPF DataGrid column.
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.Xpf.Editors.Settings;
using DevExpress.XtraGrid;

namespace DevExpress.Xpf.Grid
{
	public partial class GridColumn : GridColumnBase
	{
		private string fFieldName;
		private object fHeader;
		private double fWidth;
		private DefaultBoolean fAllowEditing = DefaultBoolean.Default;
		private bool fReadOnly;
		private BaseEditSettings fEditSettings;
		private bool fVisible = true;
		private int fVisibleIndex = -1;
		private ColumnSortOrder fSortOrder;
		private AutoFilterCondition fAutoFilterCondition;
		private object fAutoFilterValue;

		internal GridControl Owner { get; set; }

		private DataGridColumn fShownColumn;

		internal DataGridColumn ShownColumn
		{
			get { return fShownColumn; }
		}

		/// <summary>
		/// The shown column's width; Width until the column is laid out.
		/// </summary>
		public double ActualWidth
		{
			get { return fShownColumn != null && fShownColumn.ActualWidth > 0 ? fShownColumn.ActualWidth : fWidth; }
		}

		public string FieldName { get { return fFieldName; } set { fFieldName = value; Changed(); } }

		/// <summary>
		/// The column's name (layouts are saved by it).
		/// </summary>
		public string Name { get; set; }

		public object Tag { get; set; }

		public object Header { get { return fHeader; } set { fHeader = value; Changed(); } }

		public double Width { get { return fWidth; } set { fWidth = value; Changed(); } }

		public DefaultBoolean AllowEditing { get { return fAllowEditing; } set { fAllowEditing = value; Changed(); } }

		public bool ReadOnly { get { return fReadOnly; } set { fReadOnly = value; Changed(); } }

		public BaseEditSettings EditSettings { get { return fEditSettings; } set { fEditSettings = value; Changed(); } }

		public bool Visible { get { return fVisible; } set { fVisible = value; Changed(); } }

		/// <summary>
		/// Columns with an index come first in its order; -1 keeps the order of the collection.
		/// </summary>
		public int VisibleIndex { get { return fVisibleIndex; } set { fVisibleIndex = value; Changed(); } }

		public ColumnSortMode SortMode { get; set; }

		public ColumnSortOrder SortOrder { get { return fSortOrder; } set { fSortOrder = value; Changed(); } }

		public AutoFilterCondition AutoFilterCondition { get { return fAutoFilterCondition; } set { fAutoFilterCondition = value; Changed(); } }

		/// <summary>
		/// Rows whose text in this column doesn't match the value (by AutoFilterCondition) are hidden.
		/// </summary>
		public object AutoFilterValue { get { return fAutoFilterValue; } set { fAutoFilterValue = value; Changed(); } }

		/// <summary>
		/// Not Bound: the cells come from the grid's CustomUnboundColumnData, read-only.
		/// </summary>
		public UnboundColumnType UnboundType { get; set; }

		/// <summary>Kept only: the stand-in's text cells use no template.</summary>
		public System.Windows.Controls.DataTemplateSelector CellTemplateSelector { get; set; }

		/// <summary>Kept only: the stand-in's text cells use no template.</summary>
		public DataTemplate CellTemplate { get; set; }

		/// <summary>
		/// The value of FieldName (a property path such as "Function.ID") in the row.
		/// </summary>
		internal object GetCellValue(object row)
		{
			if (row == null || string.IsNullOrEmpty(FieldName))
			{
				return row;
			}
			object value = row;
			foreach (string name in FieldName.Split('.'))
			{
				value = value == null ? null : TypeDescriptor.GetProperties(value).Find(name, false)?.GetValue(value);
			}
			return value;
		}

		internal DataGridColumn CreateColumn(bool viewAllowsEditing)
		{
			bool readOnly = ReadOnly || AllowEditing == DefaultBoolean.False || !viewAllowsEditing;
			Binding binding = new Binding(FieldName ?? string.Empty) { Mode = readOnly ? BindingMode.OneWay : BindingMode.TwoWay };
			if (EditSettings != null)
			{
				binding.Converter = new CellValueConverter(EditSettings);
			}
			if (UnboundType != UnboundColumnType.Bound)
			{
				readOnly = true;
				binding = new Binding { Mode = BindingMode.OneWay, Converter = new UnboundValueConverter(this) };
			}
			DataGridTextColumn column = new DataGridTextColumn
			{
				Header = Header ?? FieldName,
				Binding = binding,
				IsReadOnly = readOnly
			};
			if (Width > 0)
			{
				column.Width = new DataGridLength(Width);
			}
			if (SortOrder != ColumnSortOrder.None)
			{
				column.SortDirection = SortOrder == ColumnSortOrder.Ascending ? ListSortDirection.Ascending : ListSortDirection.Descending;
			}
			fShownColumn = column;
			TextEditSettings textSettings = EditSettings as TextEditSettings;
			if (textSettings != null && textSettings.TextWrapping != TextWrapping.NoWrap)
			{
				Style style = new Style(typeof(TextBlock));
				style.Setters.Add(new Setter(TextBlock.TextWrappingProperty, textSettings.TextWrapping));
				column.ElementStyle = style;
			}
			EditSettings?.RaiseLoaded();
			return column;
		}

		private void Changed()
		{
			Owner?.RefreshData();
		}
	}
}
