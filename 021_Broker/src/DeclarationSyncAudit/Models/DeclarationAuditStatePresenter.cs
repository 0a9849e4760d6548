/*
 * Display-ready copy of one audit state. StateType drives the template chosen by
 * DeclarationAuditStateTemplateSelector. Statuses and dates arrive already converted to strings by
 * DeclarationAuditWindow, with a missing date shown as a dash.
 */
using BrokerDataClasses.DeclarationSyncAudit.Enums;

namespace Broker.DeclarationSyncAudit.Models;

public class DeclarationAuditStatePresenter
{
	public DeclarationAuditStateType StateType { get; set; }

	public string StateDescription { get; set; }

	public string LastSyncState { get; set; }

	public string DeclarationNumId { get; set; }

	public string SyncStatus { get; set; }

	public int DocumentCloudVersion { get; set; }

	public int SyncDocumentCloudVersion { get; set; }

	public bool IsLocalChangedOnly { get; set; }

	public bool IsCloudOnly { get; set; }

	public string DateModified { get; set; }

	public string SyncDocumentCloudDateModified { get; set; }

	public string ExceptionMessage { get; set; }

	public string ExceptionStackTrace { get; set; }
}
