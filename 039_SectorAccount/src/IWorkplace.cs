/*
 * Read-only workplace description: numeric id, number and station strings, and type.
 */
namespace Sector.Account
{
	using System;

	public interface IWorkplace
	{
		UInt32 Id { get; }
		String Number { get; }
		String StationId { get; }
		WorkplaceType WorkplaceType { get; }
	}
}
