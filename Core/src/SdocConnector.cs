using Isdoc_lib;

namespace Core
{
	/// <summary>
	/// The export/import plug-in the program works with (an ISdocConnector such as 012's
	/// LibraryManager); the host that loads the plug-in sets Connector.
	/// </summary>
	public static class SdocConnector
	{
		public static ISdocConnector Connector { get; set; }

		public static bool BanAddNewUser()
		{
			return Connector.BanAddNewUser();
		}

		public static ExClasses.IUsersExtendedModel InitializeExtendedUser()
		{
			return Connector.InitializeExtendedUser();
		}
	}
}
