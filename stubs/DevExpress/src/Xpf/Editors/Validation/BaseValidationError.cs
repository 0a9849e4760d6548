// Stand-in for DevExpress.Xpf.Editors.Validation.BaseValidationError: the error an editor's validation reported.
using DevExpress.XtraEditors.DXErrorProvider;

namespace DevExpress.Xpf.Editors.Validation
{
	public class BaseValidationError
	{
		public BaseValidationError(object errorContent, ErrorType errorType)
		{
			ErrorContent = errorContent;
			ErrorType = errorType;
		}

		public object ErrorContent { get; private set; }

		public ErrorType ErrorType { get; private set; }
	}
}
