/*
 * Authenticates a workplace against a service and then opens a front-end page for it. RunService
 * calls GetActivateSid, which posts a new token ID, the JWT, the profile's workplace number and
 * Bin as form fields to the API's /api/Auth endpoint through the nested Http helper. It then reads
 * an activate SID from the JSON reply. A non-empty SID goes to Execute, which builds a Query URL
 * and starts it as a process. Http.Post reads the shared ExecuteParams.WebProxy, so set that
 * before any call that should use it.
 */
using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Net;
using System.Text;
using Newtonsoft.Json;

namespace Sector.Account.Clients
{
	internal static class ExecuteParams
	{
		public static bool UseDefaultBrowser { get; set; }
		/// <summary>
		/// Proxy used by Http.Post; when it is null, WebClient keeps its own default proxy.
		/// </summary>
		public static IWebProxy WebProxy { get; set; }
	}

	public class AutorizeResult
	{
		public string ActivateSid { get; set; }
	}
	
	public static class AccountServiceRunner
	{
		public static AutorizeResult GetActivateSid(string serviceUrl, string jwt, IProfile profile)
		{
			// A fresh GUID is generated here, so each call sends a different token ID.
			Guid guid = Guid.NewGuid();
			byte[] response = Http.Post(serviceUrl + "/api/Auth",
				new NameValueCollection
				{
					{"tokenID", guid.ToString()},
					{"jwt", jwt},
					{"Workplace", profile.Workplace.Number.ToString()},
					{"Bin", profile.BIN}
				}, jwt );

			AutorizeResult result = JsonConvert.DeserializeObject<AutorizeResult>(Encoding.UTF8.GetString(response));
			return result;
		}

		public static RunResult RunService(string apiUrl, string frontUrl, string jwt, IProfile profile, string queryString = null)
		{
			try
			{
				AutorizeResult res = GetActivateSid(apiUrl, jwt, profile);

				// An empty or missing SID becomes a Fail result. Any exception, such as a reply
				// that deserializes to null, also becomes a Fail carrying the exception text.
				if (!string.IsNullOrEmpty(res.ActivateSid))
				{
                    Execute(frontUrl, res.ActivateSid, "", queryString);
					return RunResult.OK();
				}
				else
                {
                    return RunResult.Fail("fail to get activate SID");
                }
			}
			catch (Exception e)
			{
				return RunResult.Fail(e.ToString());
			}
		}

        private static void Execute(string serviceUrl, string activateSID, string progID, string queryString = null)
        {
            string url;
            if (string.IsNullOrEmpty(queryString))
            {
                // E.g. SID abc with no queryString yields serviceUrl + "/Query?tokenid=abc"; a
                // queryString is appended as given.
                url = serviceUrl + $"/Query?tokenid={activateSID}";
            }
            else
            {
                url = serviceUrl + $"/Query?tokenid={activateSID}&queryString={queryString}";
            }

	        Process p = new Process();
			p.StartInfo = new ProcessStartInfo(url);
			p.Start();
		}

		static class Http
		{
			public static byte[] Post(string uri, NameValueCollection pairs, string jwt)
			{
				byte[] response = null;
				using (WebClient client = new WebClient())
				{
					client.Headers.Add("Authorization", "Bearer " + jwt);
					if (ExecuteParams.WebProxy != null)
						client.Proxy = ExecuteParams.WebProxy;
					response = client.UploadValues(uri, pairs);
				}
				return response;
			}

		}
	}
}
