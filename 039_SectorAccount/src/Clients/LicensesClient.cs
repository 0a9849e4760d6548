/*
 * Talks to the licenses API at the base address stored by SectorClientBase.SetUris, so SetUris and
 * SetProxy must run before a client is built and used. Most operations wrap a request in a
 * Command, post it to api/query and unwrap the reply as a response type. The typed Query overload
 * turns an Error result code into an exception. Ping and CheckTimeConsistency use GET calls, and
 * the cloud database check posts its request object directly.
 */
using System;
using Newtonsoft.Json;
using Sector.Account.Clients.Commands;
using Sector.Account.Clients.Commands.Requests;

namespace Sector.Account.Clients
{
    sealed class LicensesClient : SectorClientBase
    {
        private readonly string Url;

        internal LicensesClient()
        {
            Url = LicensesApiUri;
        }

        internal bool Ping()
        {
            var guid = Guid.NewGuid();
            // Ping is true only when the server echoes the random GUID; an HTTP failure throws
            // instead of returning false.
            var res = HttpGetMethod<string>(Url, $"api/ping/{guid}");
            return res == guid.ToString();
        }

        internal AccountResponse Query(AccountRequest request)
        {
            // Unlike Query<T>, this overload returns an Error result without throwing.
            return HttpPostMethod<Command>(Url, "api/query", new Command(request)).ToResponse<AccountResponse>();
        }
        internal T Query<T>(AccountRequest request) where T: Response
        {
            var res =  HttpPostMethod<Command>(Url, "api/query", new Command(request)).ToResponse<T>();
            if (res.ResultCode == ResultCode.Error)
            {
                throw new Exception(res.ErrorMessage);
            }
            return res;
        }

        internal bool CheckTimeConsistency(long acceptableSecondDelta)
        {
            var time = HttpGetMethod<DateTimeOffset>(Url, "api/time");
            var local = DateTimeOffset.UtcNow;
            var delta = time - local;
            var acceptable = TimeSpan.FromSeconds(Math.Abs(acceptableSecondDelta));

            // E.g. acceptableSecondDelta -30 acts as 30: a server clock 29 s ahead or behind
            // passes, and 30 s fails.
            return (delta.Duration() < acceptable);
        }

        internal AccountResponse Refresh(uint keyId, WorkplaceType keyType)
        {
            return Query(new RefreshRequest { KeyId = keyId, WorkplaceType = keyType });
        }

        internal void Activate(string activationCode)
        {
            var res = Query<Response>(new ActivationRequest {ActivationCode = activationCode});
        }

        internal Response RequirePromoExpertVed(string workplaceNumber)
        {
            // int.Parse throws on a non-numeric workplace number before any request is sent.
            return Query<Response>(new PromoGTMRequest { WorkplaceNumber = int.Parse(workplaceNumber) });
        }

        internal EnsureCloudDbNetworkAccessibleResponse EnsureCloudDbNetworkAccessible(string workplaceNumber)
        {
            return HttpPostMethod<EnsureCloudDbNetworkAccessibleResponse>(Url, "api/cloud_db/ensure_access",
                new EnsureCloudDbNetworkAccessibleRequest
                {
                    Workplace = int.Parse(workplaceNumber)
                });
        }
    }
}
