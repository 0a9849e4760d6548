namespace Broker.Common
{
	/// <summary>
	/// A request to the launcher for the declaration (DT) window and its document.
	/// </summary>
	public class OpenDTEventArgs
	{
		public bool CloseandNew { get; set; }

		public OpenStatus Status { get; set; }

		public BrokerDataClasses.GTD Gtd { get; set; }
	}
}
