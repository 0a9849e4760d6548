// Stand-in for DevExpress.Xpf.Editors.ValidationEventArgs: how grave a failed check is.
using DevExpress.XtraEditors.DXErrorProvider;

namespace DevExpress.Xpf.Editors
{
	public partial class ValidationEventArgs
	{
		public ErrorType ErrorType { get; set; } = ErrorType.Default;
	}
}
