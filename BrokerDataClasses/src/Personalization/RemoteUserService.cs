// Stand-in for the remote-user store of the portal sign-in service, which is not here:
// no remote user is saved on this computer, so remote sign-in offers nobody, every PIN is
// refused and nothing can be saved.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using BrokerDataClasses.AiDos.Models;
using BrokerDataClasses.Personalization.Models;

namespace BrokerDataClasses.Personalization
{
    public class RemoteUserService : IRemoteUserService
    {
        public Task<IEnumerable<RemoteUserModel>> GetUsers()
        {
            return Task.FromResult(Enumerable.Empty<RemoteUserModel>());
        }

        public string GetPinHash(string pinCode)
        {
            using (SHA256 sha = SHA256.Create())
            {
                return string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(pinCode ?? string.Empty)).Select(b => b.ToString("x2")));
            }
        }

        public Task<RemoteUserAuthority> GetAuthority(Guid userId, string pinHash)
        {
            throw new InvalidPinCodeException();
        }

        public Task<bool> SaveUser(string accessToken, string refreshToken, string pinHash, UserProfileAttributes profile)
        {
            throw new InvalidOperationException("Сервис входа недоступен");
        }

        public Task UpdateAuthority(string accessToken, string refreshToken, Guid userId, string pinHash)
        {
            throw new InvalidOperationException("Сервис входа недоступен");
        }

        public Task<bool> SaveProgramUser(Guid userId, string displayName)
        {
            throw new InvalidOperationException("Сервис входа недоступен");
        }
    }
}
