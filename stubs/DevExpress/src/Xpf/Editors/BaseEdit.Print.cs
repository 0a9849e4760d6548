// Stand-in for DevExpress.Xpf.Editors.BaseEdit: validation on demand (DoValidate) and the error it leaves (ValidationError).
using DevExpress.Xpf.Editors.Validation;
using DevExpress.XtraEditors.DXErrorProvider;

namespace DevExpress.Xpf.Editors
{
	public partial class BaseEdit
	{
		/// <summary>The error of the last DoValidate; null when the value was valid.</summary>
		public BaseValidationError ValidationError { get; private set; }

		/// <summary>
		/// Raises Validate for the current value; an invalid verdict is kept in ValidationError (of the
		/// kind the handler set, Critical by default). Returns whether the value is valid.
		/// </summary>
		public bool DoValidate()
		{
			ValidationEventArgs args = new ValidationEventArgs(EditValue) { RoutedEvent = ValidateEvent };
			RaiseEvent(args);
			ValidationError = args.IsValid ? null
				: new BaseValidationError(args.ErrorContent, args.ErrorType == ErrorType.Default ? ErrorType.Critical : args.ErrorType);
			return args.IsValid;
		}
	}
}
