using BrokerDataClasses.Transit;

namespace Broker.Common
{
	/// <summary>
	/// A request to the launcher for the transit window and its document.
	/// </summary>
	public class OpenTransitEventArgs
	{
		public bool CloseandNew { get; set; }

		public bool IsMDP { get; set; }

		public OpenStatus Status { get; set; }

		public TD Transit { get; set; }
	}
}
