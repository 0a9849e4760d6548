using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using BrokerDataClasses;
using Newtonsoft.Json.Linq;
using ProxySettingsProvider;
using STS.Info;

namespace Manager
{
	/// <summary>
	/// Tells once about a program version newer than the one running: the update service's newest
	/// published release (Urls.UpdateApiHistoryUrl, the feed the news page reads) is kept in
	/// DB_PROPERTY as LatestVersion/LatestVersionDate when shown, so it is not shown again; the
	/// launcher clears the two when the user's program version changes.
	/// </summary>
	public partial class NewsWindow : Window
	{
		public NewsWindow(HistoryInfo release)
		{
			InitializeComponent();
			tHeader.Text = string.Format("Версия {0} от {1}", release.ver, release.pDate);
			wbDescription.NavigateToString("<html><head><meta http-equiv='Content-Type' content='text/html;charset=UTF-8'></head><body>" + release.desc + "</body></html>");
		}

		/// <summary>
		/// No network or no newer release shows nothing.
		/// </summary>
		public static async Task CheckNews(Window owner)
		{
			HistoryInfo latest;
			try
			{
				latest = await GetLatestRelease();
				if (latest == null || !IsNewer(latest.ver, AppData.VERSION) || DbProperties.GetValue("LatestVersion") == latest.ver)
					return;
				DbProperties.SetValue("LatestVersion", latest.ver);
				DbProperties.SetValue("LatestVersionDate", latest.pDate);
			}
			catch (Exception)
			{
				return;
			}
			new NewsWindow(latest) { Owner = owner }.Show();
		}

		/// <summary>
		/// The newest PUBLISHED entry of the update service.
		/// </summary>
		private static async Task<HistoryInfo> GetLatestRelease()
		{
			ProxySettings proxySettings = new ProxySettings();
			proxySettings.LoadSettings();
			using (var handler = new HttpClientHandler { Proxy = proxySettings.GetProxy(), UseProxy = true })
			using (var client = new HttpClient(handler))
			{
				HttpResponseMessage response = await client.GetAsync(Urls.UpdateApiHistoryUrl);
				response.EnsureSuccessStatusCode();
				JArray entries = JObject.Parse(await response.Content.ReadAsStringAsync())["entries"] as JArray;
				HistoryInfo latest = null;
				DateTime latestDate = DateTime.MinValue;
				foreach (JToken entry in entries ?? new JArray())
				{
					if (!string.Equals(entry?["state"]?.ToString(), "PUBLISHED", StringComparison.OrdinalIgnoreCase))
						continue;
					if (DateTime.TryParse(entry?["publicDate"]?.ToString(), out DateTime date) && date > latestDate)
					{
						latestDate = date;
						latest = new HistoryInfo
						{
							ver = entry?["version"]?.ToString(),
							pDate = date.ToString("dd.MM.yyyy"),
							desc = entry?["description"]?.ToString() ?? ""
						};
					}
				}
				return latest;
			}
		}

		/// <summary>
		/// Both as dotted numbers; a version that doesn't read as one is never newer.
		/// </summary>
		private static bool IsNewer(string version, string running)
		{
			return Version.TryParse(version, out Version v) && Version.TryParse(running, out Version r) && v > r;
		}

		private void bClose_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}
	}
}
