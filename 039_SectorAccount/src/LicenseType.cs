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
	}

	public enum LicenseType
	{
		None,
		Demo,
		Paid,
		Free,
		Advance,
	}

	public enum WorkplaceType
	{
		None,
		Hasp,
		Virtual,
		InternetUser
	}
}
