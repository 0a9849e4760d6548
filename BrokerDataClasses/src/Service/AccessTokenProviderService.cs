using System.Threading.Tasks;

namespace BrokerDataClasses.Service
{
    /// <summary>
    /// Заглушка клиента сервиса входа (Login): самого клиента в репозитории нет. Токен к CloudAPI не выдаётся (null).
    /// </summary>
    public class AccessTokenProviderService : IAccessTokenProviderService
    {
        public Task<string> GetCloudAccessToken(bool forceRefresh)
        {
            return Task.FromResult<string>(null);
        }
    }
}
