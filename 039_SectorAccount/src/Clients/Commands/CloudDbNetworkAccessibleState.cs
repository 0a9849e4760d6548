namespace Sector.Account.Clients.Commands
{
	public enum CloudDbNetworkAccessibleState
	{
		/// <summary>
		/// Ok is zero, so default(CloudDbNetworkAccessibleState) and an unset field both read as
		/// Ok.
		/// </summary>
		Ok = 0,
		Forbidden,
		InternalError,
		Unavailable,
		// Names 024 uses (None: no answer from the server).
		None = Unavailable,
		Accessible = Ok,
		NotAccessible = Forbidden,
		UnknownError = InternalError,
	}
}
