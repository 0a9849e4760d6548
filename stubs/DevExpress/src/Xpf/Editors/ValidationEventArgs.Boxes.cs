// Stand-in for DevExpress.Xpf.Editors.ValidationEventArgs: the kind of error the handler reports.
namespace DevExpress.Xpf.Editors
{
	public partial class ValidationEventArgs
	{
		public DevExpress.XtraEditors.DXErrorProvider.ErrorType ErrorType { get; set; } = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Default;
	}
}
