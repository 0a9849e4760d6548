// Stand-in for DevExpress.Xpf.Editors.ValidationEventArgs: the value being validated and the verdict.
using System.Windows;

namespace DevExpress.Xpf.Editors
{
	public partial class ValidationEventArgs : RoutedEventArgs
	{
		public ValidationEventArgs(object value)
		{
			Value = value;
			IsValid = true;
		}

		public object Value { get; private set; }

		public bool IsValid { get; set; }

		public object ErrorContent { get; set; }
	}
}
