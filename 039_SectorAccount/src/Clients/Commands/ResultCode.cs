/*
 * Three result values numbered from zero: OK 0, Error 1, Conflict 2.
 */
namespace Sector.Account.Clients.Commands
{
	public enum ResultCode
	{
		OK,
		Error,
		Conflict
	}
}
