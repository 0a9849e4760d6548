/*
 * Holds process-wide settings and one shared HttpClient for the account clients. SetProxy stores
 * the proxy, makes it the WebRequest default, and creates the HttpClient with it on the first call
 * only. SetUris gives both base addresses a trailing slash and registers a signature description.
 * The HTTP helpers block on async calls and deserialize a successful JSON body into the requested
 * type; otherwise they throw an exception named after the status code.
 */
using System;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;
using System.Net;
using System.Net.Http.Headers;
using Sector.Account.Clients.Commands;
using Sector.Account.Helpers;

namespace Sector.Account.Clients
{
	public class SectorClientBase
	{
		static HttpClient Client;

		internal SectorClientBase()
		{
		}

		internal static IWebProxy CurrentProxy { get; private set;}

		internal static string LicensesApiUri { get; private set; }
		internal static string LoginApiUri { get; private set; }

		public static void SetProxy(IWebProxy proxy = null) 
		{
			CurrentProxy = proxy;
			WebRequest.DefaultWebProxy = proxy;

			// Later calls change CurrentProxy and the WebRequest default, but not the proxy of the
			// client already built.
			if (Client == null)
				Client = new HttpClient(new HttpClientHandler {Proxy = CurrentProxy}, true);
		}

		public static void SetUris(string licensesApiUri, string loginApiUri)
		{
            // The trailing slash lets the helpers append a relative method such as api/query by
            // plain concatenation.
            LicensesApiUri = licensesApiUri.EnsureTrailingSlash();
            LoginApiUri = loginApiUri.EnsureTrailingSlash();

			TestSHA256.RSAPKCS1SHA256SignatureDescription.Register();
		}

		/// <summary>
		/// True when the licenses address ends in dev/, ignoring case, so Dev/ also counts. A value
		/// of just dev/ does not count, since it must be longer than four characters.
		/// </summary>
		internal static bool IsDebug => !string.IsNullOrWhiteSpace(LicensesApiUri) && LicensesApiUri.Length > 4 &&
		                                string.Compare(LicensesApiUri.Substring(LicensesApiUri.Length - 4), "dev/", true) ==
		                                0;

		protected static TRes HttpGetMethod<TRes>(string url, string method)
		{
		    using (var resp = Client.GetAsync(new Uri(url + method)).Result)
		    {
		        if (resp.IsSuccessStatusCode)
		        {
		            var responseData = resp.Content.ReadAsStringAsync().Result;
		            return JsonConvert.DeserializeObject<TRes>(responseData);
		        }

		        throw new Exception(Enum.GetName(typeof(HttpStatusCode), resp.StatusCode));
		    }
		}

		protected static TRes HttpPostMethod<TRes>(string url, string method, object obj)
		{
		    var data = new StringContent(JsonConvert.SerializeObject(obj), Encoding.UTF8, "application/json");
		    using (var resp = Client.PostAsync(new Uri(url + method), data).Result)
		    {
		        if (resp.IsSuccessStatusCode)
		        {
		            var responseData = resp.Content.ReadAsStringAsync().Result;
		            return JsonConvert.DeserializeObject<TRes>(responseData);
		        }

		        throw new Exception(Enum.GetName(typeof(HttpStatusCode), resp.StatusCode));
		    }
		}

		protected static TRes HttpPostMethod<TRes>(string url, string method, string data)
		{
		    // Sends the string as text/plain instead of JSON-encoding it; the reply is still
		    // parsed as JSON.
		    var content = new StringContent(data, Encoding.UTF8, "text/plain");
		    using (var resp = Client.PostAsync(new Uri(url + method), content).Result)
		    {
		        if (resp.IsSuccessStatusCode)
		        {
		            var responseData = resp.Content.ReadAsStringAsync().Result;
		            return JsonConvert.DeserializeObject<TRes>(responseData);
		        }

		        throw new Exception(Enum.GetName(typeof(HttpStatusCode), resp.StatusCode));
		    }
		}

	}
}
