using System;
using Broker.Common;

namespace Broker
{
	/// <summary>
	/// Lets one module ask the launcher, which holds every module's window, for another module's
	/// window and document: the launcher subscribes to these events.
	/// </summary>
	public static partial class DocumentDispatcher
	{
		public static event Action<OpenDTEventArgs> OpenDT;

		public static event Action<OpenTransitEventArgs> OpenTransit;

		public static event Action<OpenMDPEventArgs> OpenMDP;

		public static event Action<OpenStatementDtEventArgs> OpenStatementDt;
	}
}
