/*
 * Talks to the login API at the base address stored by SectorClientBase.SetUris, using the same
 * ping and command round trip as the licenses client.
 */
using System;
using Newtonsoft.Json;
using Sector.Account.Clients.Commands;

namespace Sector.Account.Clients
{
    sealed class LoginClient : SectorClientBase
    {
        private readonly string Url;

        internal LoginClient()
        {
            Url = LoginApiUri;
        }

        internal bool Ping()
        {
            var guid = Guid.NewGuid();
            var res = HttpGetMethod<string>(Url, $"api/ping/{guid}");
            return res == guid.ToString();
        }

        class Token
        {
            public string AccessToken { get; set; }
            public string ErrorMessage { get; set; }
        }

        /// <summary>
        /// Returns only the ticket bytes, and throws with the server's message when the result code
        /// is Error.
        /// </summary>
        internal byte[] Query(AccountRequest request)
        {
            var resp = HttpPostMethod<Command>(Url, "api/query", new Command(request)).ToResponse<AccountResponse>();
            if (resp.ResultCode == ResultCode.Error)
            {
                throw new Exception(resp.ErrorMessage);
            }
            return resp.Ticket;
        }
        /// <summary>
        /// The same round trip for any response type. ToResponse resolves the concrete type from
        /// the returned class name, so T must match it or the cast throws.
        /// </summary>
        internal T Query<T>(AccountRequest request) where T : Response
        {
            var resp = HttpPostMethod<Command>(Url, "api/query", new Command(request)).ToResponse<T>();
            if (resp.ResultCode == ResultCode.Error)
            {
                throw new Exception(resp.ErrorMessage);
            }
            return resp;
        }
    }
}
