using System;
using System.Data.SqlClient;
using System.Threading;
using Broker.Stat;
using ProxySettingsProvider;
using Sector.Core;

namespace Broker.Common
{
	/// <summary>
	/// Sends the statistics of registered declarations that Broker's main window queues
	/// (PaymentStatistic.SaveDT/SaveTD, table StatPay) to the collection service in the background:
	/// a minute after the launcher starts, then every half hour while it runs. A failed send leaves
	/// the rows queued for the next round.
	/// </summary>
	public static class RegisteredGTDPusher
	{
		private static readonly TimeSpan FirstDelay = TimeSpan.FromMinutes(1);
		private static readonly TimeSpan Period = TimeSpan.FromMinutes(30);
		private static Timer fTimer;
		private static int fSending;

		public static void Start()
		{
			if (fTimer != null)
				return;
			fTimer = new Timer(_ => Push(), null, FirstDelay, Period);
		}

		/// <summary>
		/// One round over its own connection (the program's shared one belongs to the UI thread);
		/// a round still running skips the next tick.
		/// </summary>
		private static void Push()
		{
			if (Interlocked.Exchange(ref fSending, 1) == 1)
				return;
			try
			{
				var proxySettings = new ProxySettings();
				proxySettings.LoadSettings();
				using (var connection = new SqlConnection(MSSQLUtils.ConnectionString))
				{
					connection.Open();
					new PaymentStatistic(proxySettings.GetProxy(), connection).Send();
				}
			}
			catch (Exception)
			{
			}
			finally
			{
				Interlocked.Exchange(ref fSending, 0);
			}
		}
	}
}
