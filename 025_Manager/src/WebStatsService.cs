using Sector.Core;

namespace Manager
{
	/// <summary>
	/// Usage counters of the modules that count through the core's MetricsService (the cash block,
	/// the VED+ offer...) go, from the launcher's start on, to the usage statistics of the program's
	/// database (CommonLib.Services.Metrics, table Statistic), beside the launcher's own counters.
	/// </summary>
	public static class WebStatsService
	{
		private static bool fStarted;

		public static void Start()
		{
			if (fStarted)
				return;
			fStarted = true;
			MetricsService.Incremented += CommonLib.Services.Metrics.Inc;
		}
	}
}
