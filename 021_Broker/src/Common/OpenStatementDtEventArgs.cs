namespace Broker.Common
{
	/// <summary>
	/// A request to the launcher for the DT statement window and its document.
	/// </summary>
	public class OpenStatementDtEventArgs
	{
		public bool CloseandNew { get; set; }

		public OpenStatus Status { get; set; }

		public BrokerDataClasses.StatementDT.StatementDT StatementDt { get; set; }
	}
}
