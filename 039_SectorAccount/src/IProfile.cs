/*
 * Exposes a profile through getters only: identity, customer data, workplace, license type and
 * validity dates, options and ticket state, plus a role query and one requirement call.
 */
namespace Sector.Account
{
	using System;
	using System.Collections.Generic;
	using Sector.Account.Models.Ticket;

	public interface IProfile
	{
		Guid Id { get; }
		Int32 CustomerId { get; }
		String CustomerShortName { get; }
		String CustomerFullName { get; }
		String BIN { get; }
		IWorkplace Workplace { get; }
		LicenseType LicenseType { get; }
		DateTime BeginDate { get; }
		DateTime ExpireDate { get; }
		List<OptionInfo> Options { get; }
		TicketState ProfileState { get; }

        Boolean RoleExists(String role);

        void RequirePromoExpertVed();
    }
}
