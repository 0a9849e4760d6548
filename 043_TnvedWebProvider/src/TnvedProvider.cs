using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

namespace TnvedWebProvider
{
    /// <summary>
    /// Работа с ресурсом ТНВЭД Web
    /// </summary>
    public class TnvedProvider
    {
        /// <summary>
        /// Выполнить процедуру открытия окна сервиса ТНВЭД Web 
        /// </summary>
        /// <param name="progID">Наименование приложения интегратора (нулевой или пустой)</param>
        /// <param name="tnvedWebUrl">Url, по которому доступно приложение ТНВЭД Web, например http://localhost:3333</param>
        /// <param name="authentificationUrl">Url, по которому предоставляется запрос данных для аутентификации</param>
        /// <param name="authorizationUrl">Url, по которому предоставляется запрос на получение токена</param>
        /// <param name="haspId">Hasp-идентификатор пользователя</param>
        /// <param name="haspCrypt">Функция для подписания значения с помощью соответствующего hasp-ключа</param>
        /// <param name="proxy">Прокси сервер</param>
        public void Execute(string progID, string tnvedWebUrl, string authentificationUrl, string authorizationUrl, string haspId, IHaspCrypt haspCrypt, IWebProxy proxy)
        {
            // Turned off process-wide so each form POST goes out in one request without waiting
            // for a 100-Continue reply from the server or proxy.
            ServicePointManager.Expect100Continue = false;
            
            string authTokenId;
            string authKey;
            // The steps must run in this order: the session gives the token id and key, the key is
            // signed, and the signed value buys the activation link.
            RequestSession(authentificationUrl, out authTokenId, out authKey, proxy);
                        
            var authValue = GetAuthValue(authKey, authTokenId, haspCrypt);
            
            var activateSID = GetActivateSID(authorizationUrl, authTokenId, authValue, haspId, proxy);
            Execute(tnvedWebUrl, activateSID, progID);
        }

        /// <summary>
        /// Создать активационный линк и открыть его в браузере
        /// </summary>
        public void Execute(string url, string activateSID, string progID)
        {
            var link = string.IsNullOrEmpty(progID) ? string.Format("{0}\\?tokenid={1}", url, activateSID) : string.Format("{0}\\?tokenid={1}&progid={2}", url, activateSID, progID);
            
            Process tnvedWeb = new Process();
            // The link is started as a document, not an executable, so the shell opens it in
            // whatever handles URLs, normally the default browser.
            tnvedWeb.StartInfo = new ProcessStartInfo(link);
            tnvedWeb.Start();
        }
        
        /// <summary>
        /// Получить линк для активации сессии
        /// </summary>
        /// <returns> Ссылка для активации </returns>
        public string GetActivateSID(string url, string authTokenId, string authValue, string haspId, IWebProxy proxy)
        {
            using (var client = new WebClient())
            {
                client.Proxy = proxy;
                var req = new NameValueCollection();

                req["authTokenId"] = authTokenId;
                req["authValue"] = authValue;
                req["haspId"] = haspId;
                // When the processor id can't be read, the literal "unknown" is sent in its place.
                req["cpuGuid"] = Utils.GetCpuId();

                var response = client.UploadValues(url, "POST", req);
                var resp = Encoding.UTF8.GetString(response);

                // If the field is absent this returns null rather than throwing.
                var res = (string)JObject.Parse(resp)["activateSidLink"];
                return res;
            }
        }
        
        /// <summary>
        /// Вычисляет значение авторизации
        /// </summary>
        /// <param name="authKey"> Ключ аутентификации </param>
        /// <param name="authTokenId"> ИД токена аутентификации </param>
        /// <param name="haspCrypt"> Объект подписи hasp-ключа </param>
        /// <returns> Значение авторизации </returns>
        public string GetAuthValue(string authKey, string authTokenId, IHaspCrypt haspCrypt)
        {
            var data = Encoding.UTF8.GetBytes(authKey);
            // Crypt works on the buffer in place, so data holds the signed bytes from here on and
            // no return value is needed.
            haspCrypt.Crypt(data);
            
            var base64data = Convert.ToBase64String(data);

            // The hash input is the Base64 text with authTokenId appended directly after it, with
            // no separator. The hash is 32 lowercase hex characters.
            var authValue = Utils.CalculateMd5Hash(base64data + authTokenId);
            return authValue;
        }
        
        /// <summary>
        /// Создать сессию работы с ресурсом
        /// </summary>
        public void RequestSession(string url, out string authTokenId, out string authKey, IWebProxy proxy)
        {
            using (WebClient client = new WebClient())
            {
                client.Proxy = proxy;
                var req = new NameValueCollection();
           
                // An empty form is posted; all the input the service needs is the request itself.
                var response = client.UploadValues(url, "POST", req);
                var resp = Encoding.UTF8.GetString(response);

                var json = JObject.Parse(resp);
                // Missing fields come back as null, and GetAuthValue then fails on a null authKey.
                authTokenId = (string)json["authTokenId"];
                authKey = (string)json["authKey"];
            }
        }

        /// <summary>
        /// Получить статус сессии
        /// </summary>
        /// <returns>0 - в ожидании, 1 - активна, 2 - время ожилания истекло </returns>
        public Int32 GetSessionStatus(string url, string activateSID, IWebProxy proxy)
        {
            using (WebClient client = new WebClient())
            {
                client.Proxy = proxy;
                var req = new NameValueCollection();
                req["activateSidLink"] = activateSID;
           
                var response = client.UploadValues(url, "POST", req);
                var resp = Encoding.UTF8.GetString(response);

                var json = JObject.Parse(resp);
                // The cast throws if sessionStatus is missing or isn't numeric.
                var sessionStatus = (Int32)json["sessionStatus"];

                return sessionStatus;
            }
        }
    }
}
