/*
 * One audit-history row: display-ready time and source text, plus the states before and after.
 */
namespace Broker.DeclarationSyncAudit.Models;

public class DeclarationAuditPresenter
{
	public string EventDate { get; set; }

	public string Source { get; set; }

	public DeclarationAuditStatePresenter FromState { get; set; }

	public DeclarationAuditStatePresenter ToState { get; set; }
}
