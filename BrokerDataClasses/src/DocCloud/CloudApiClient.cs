/*
 * Sends CloudAPI v1 requests through one shared HttpClient and turns each outcome into either a
 * deserialized response or one of the cloud exceptions. Get and Post both go through Send. Send
 * builds the address from the base-URL delegate, attaches a JSON body and a Bearer token when one
 * is available, then checks the HTTP status in Check and the envelope's Success flag. Put uploads
 * raw content to a full address with only the checksum header and the status check. Transport
 * failures are mapped in SendRaw, so callers see ServiceTimeoutException or InternetException
 * instead of HttpClient exceptions.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using BrokerDataClasses.Service;
using Cloud.Dto.v1;
using Newtonsoft.Json;

namespace BrokerDataClasses.DocCloud
{
    /// <summary>
    /// Запросы к CloudAPI v1: JSON с конвертом {Success, Message, ...}, токен Bearer от службы входа.
    /// Ошибки сети и ответы сервера превращаются в исключения облака (InternetException, ServiceException...).
    /// </summary>
    internal class CloudApiClient
    {
        /// <summary>
        /// Static, so every client instance shares one HttpClient. When the 100-second timeout runs
        /// out it surfaces as TaskCanceledException, which SendRaw maps to ServiceTimeoutException.
        /// </summary>
        private static readonly HttpClient Http = new HttpClient { Timeout = TimeSpan.FromSeconds(100) };

        /// <summary>
        /// Called on every request rather than once, so the address can change between calls.
        /// </summary>
        private readonly Func<string> baseUrl;
        private readonly IAccessTokenProviderService tokens;

        public CloudApiClient(Func<string> baseUrl, IAccessTokenProviderService tokens)
        {
            this.baseUrl = baseUrl;
            this.tokens = tokens;
        }

        public Task<T> Get<T>(string path) where T : BaseResponse
        {
            return Send<T>(HttpMethod.Get, path, null);
        }

        public Task<T> Post<T>(string path, object body) where T : BaseResponse
        {
            return Send<T>(HttpMethod.Post, path, body);
        }

        /// <summary>
        /// No slash is added or removed here, so the path must supply the separator.
        /// CloudApiSettings trims a trailing slash from environment overrides.
        /// </summary>
        public string Url(string path)
        {
            return baseUrl() + path;
        }

        /// <summary>
        /// Кладёт содержимое по адресу загрузки (PUT), с хешем SHA-256 в base64 в заголовке x-amz-checksum-sha256.
        /// </summary>
        public async Task Put(string url, HttpContent content, string sha256Base64)
        {
            var request = new HttpRequestMessage(HttpMethod.Put, url) { Content = content };
            // The value must be the base64 form of the raw hash (HashHelper.Sha256ToBase64), not
            // hex. No Bearer token is added on this path.
            request.Headers.Add("x-amz-checksum-sha256", sha256Base64);
            using (HttpResponseMessage response = await SendRaw(request))
            {
                await Check(response);
            }
        }

        private async Task<T> Send<T>(HttpMethod method, string path, object body) where T : BaseResponse
        {
            var request = new HttpRequestMessage(method, Url(path));
            if (body != null)
            {
                request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            }
            // A token is requested on each call with argument false. A null provider or an empty
            // token sends the request without an Authorization header instead of failing.
            string token = tokens == null ? null : await tokens.GetCloudAccessToken(false);
            if (!string.IsNullOrEmpty(token))
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            }
            using (HttpResponseMessage response = await SendRaw(request))
            {
                // Check runs first, so a non-2xx status throws by status code before any envelope
                // parsing. Only a 2xx body reaches deserialization.
                string text = await Check(response);
                T result = JsonConvert.DeserializeObject<T>(text);
                // An empty body deserializes to null and is reported as an empty response. A 2xx
                // response whose envelope has Success false still throws ServiceException with the
                // server's Message.
                if (result == null)
                {
                    throw new ServiceException("Пустой ответ CloudAPI: " + path);
                }
                if (!result.Success)
                {
                    throw new ServiceException("CloudAPI: " + result.Message);
                }
                return result;
            }
        }

        private static async Task<HttpResponseMessage> SendRaw(HttpRequestMessage request)
        {
            try
            {
                return await Http.SendAsync(request);
            }
            catch (TaskCanceledException ex)
            {
                throw new ServiceTimeoutException("CloudAPI не ответил: " + request.RequestUri, ex);
            }
            catch (HttpRequestException ex)
            {
                throw new InternetException("Нет связи с CloudAPI: " + request.RequestUri, ex);
            }
        }

        private static async Task<string> Check(HttpResponseMessage response)
        {
            string text = response.Content == null ? null : await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                return text;
            }
            // Example: a 409 with body {"Message":"owner"} gives the message "CloudAPI 409: owner"
            // and throws OwnerConflictException.
            string message = $"CloudAPI {(int)response.StatusCode}: {MessageOf(text)}";
            switch (response.StatusCode)
            {
                case HttpStatusCode.BadRequest:
                    throw new ServiceBadRequestException(message);
                case HttpStatusCode.Conflict:
                    throw new OwnerConflictException(message);
                case HttpStatusCode.BadGateway:
                case HttpStatusCode.ServiceUnavailable:
                case HttpStatusCode.GatewayTimeout:
                    throw new ServiceUnavailableException(message);
                default:
                    throw new ServiceException(message);
            }
        }

        private static string MessageOf(string text)
        {
            try
            {
                // Falls back to the raw body when it is not JSON (JsonException) or has no
                // Message.
                return JsonConvert.DeserializeObject<BaseResponse>(text)?.Message ?? text;
            }
            catch (JsonException)
            {
                return text;
            }
        }
    }
}
