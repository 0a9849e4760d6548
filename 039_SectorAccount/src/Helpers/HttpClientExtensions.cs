/*
 * Sets the default Authorization header on an HttpClient, so every later request through that
 * client carries it; SetBearerToken uses the Bearer scheme.
 */
using System.Net.Http;
using System.Net.Http.Headers;

namespace Sector.Account.Helpers
{
	public static class HttpClientExtensions
	{
		public static void SetToken(this HttpClient client, string scheme, string token)
		{
			client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(scheme, token);
		}

		public static void SetBearerToken(this HttpClient client, string token)
		{
			client.SetToken("Bearer", token);
		}
	}
}
