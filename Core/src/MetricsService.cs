using System;

namespace Sector.Core
{
	/// <summary>
	/// Usage counters. The core has no store of its own: each increment goes to the handlers a
	/// program attaches to Incremented, and nowhere when none is attached.
	/// </summary>
	public static class MetricsService
	{
		public static event Action<string> Incremented;

		/// <summary>
		/// A failing handler never interrupts the caller; that increment is lost.
		/// </summary>
		public static void Inc(string counterName)
		{
			try
			{
				Incremented?.Invoke(counterName);
			}
			catch (Exception)
			{
			}
		}
	}
}
