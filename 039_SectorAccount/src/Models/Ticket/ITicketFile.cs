/*
 * Internal byte-level ticket storage: load, save, existence checks and deletion.
 */
namespace Sector.Account.Models.Ticket
{
	using System;

	internal interface ITicketFile
	{
		Boolean TicketExist { get; }
		Byte[] LoadTicket();
		void SaveTicket(Byte[] data);
		Boolean Exists();
		void Delete();
	}
}
