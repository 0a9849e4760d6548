namespace UnitTests
{
	public partial class BaseDbTest
	{
		/// <summary>
		/// Answers Yes to any message box and closes any other dialog (aggressive mode) for the whole run;
		/// a test that must let a dialog open puts a bounded one in its place and back.
		/// </summary>
		private static MessageBoxSuppressor _globalMessageBoxSuppressor =
			new MessageBoxSuppressor(MessageBoxSuppressor.DialogButton.Yes, 20, s => { }, true);
	}
}
