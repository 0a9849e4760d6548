namespace Broker.Common
{
	/// <summary>
	/// A request to the launcher for the TIR carnet (MDP) window and its document.
	/// </summary>
	public class OpenMDPEventArgs
	{
		public bool IsNew { get; set; }

		public BrokerDataClasses.MDP.MDP MDP { get; set; }
	}
}
