namespace Sector.Account
{
	/// <summary>
	/// The first member is the default value, so an unset TicketState reads as Invalid.
	/// </summary>
	public enum TicketState
	{
		Invalid,
		Normal,
		Warning,
		TicketExpired,
		// Names the callers (024, 032) use.
		Undefined = Invalid,
		Blocked = Invalid,
	}

	public enum LicenseType
	{
		None,
		Demo,
		Paid,
		Free,
		Advance,
		// Names the callers (024, 025) use; no ticket carries Lease.
		LicNone = None,
		LicDemo = Demo,
		LicFull = Paid,
		LicFree = Free,
		LicAdvance = Advance,
		Lease,
	}

	public enum WorkplaceType
	{
		None,
		Hasp,
		Virtual,
		InternetUser,
		// Names the callers (024, 021, 025, 032) use: the dongle key and this computer's key.
		Undefined = None,
		Headless = Hasp,
		Local = Hasp,
		Physical = Hasp,
		Normal = Hasp,
		SectorBroker = Hasp,
		OnPremises = Virtual,
	}
}
