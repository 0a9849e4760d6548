namespace Broker.Common
{
	/// <summary>
	/// How the launcher answered a module's request to open a document window.
	/// </summary>
	public enum OpenStatus
	{
		/// <summary>
		/// The window was already open with a document and is reused.
		/// </summary>
		Success,
		/// <summary>
		/// The window was opened and a new document created in it.
		/// </summary>
		New
	}
}
