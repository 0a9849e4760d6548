// Stand-in for the portal profile client: the portal is not here, so no profile is ever returned.
using System;
using System.Threading.Tasks;
using BrokerDataClasses.AiDos.Models;

namespace BrokerDataClasses.AiDos
{
    public class AiDosClient : IAiDosClient
    {
        public Task<ProfileResponse> GetProfile(string accessToken)
        {
            throw new InvalidOperationException("Портал недоступен");
        }
    }
}
