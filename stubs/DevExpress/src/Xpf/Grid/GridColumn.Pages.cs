// Stand-in for DevExpress.Xpf.Grid.GridColumn: the binding that gives the shown text of a cell.
using System.Windows.Data;

namespace DevExpress.Xpf.Grid
{
	public partial class GridColumn
	{
		/// <summary>Kept only: the stand-in's text cells show the value of FieldName.</summary>
		public BindingBase DisplayMemberBinding { get; set; }
	}
}
