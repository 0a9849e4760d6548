/*
 * Three status values numbered from zero: Success 0, Fail 1, Unavaliable 2.
 */
namespace Sector.Account.Enums
{
	public enum LicResponseStatus
	{
		Success,
		Fail,
		Unavaliable
	}
}
