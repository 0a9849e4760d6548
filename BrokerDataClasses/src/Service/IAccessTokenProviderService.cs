using System.Threading.Tasks;

namespace BrokerDataClasses.Service
{
    /// <summary>
    /// Токен доступа к CloudAPI от сервиса входа.
    /// </summary>
    public interface IAccessTokenProviderService
    {
        /// <summary>
        /// forceRefresh — запросить новый токен, не беря сохранённый.
        /// </summary>
        Task<string> GetCloudAccessToken(bool forceRefresh);
    }
}
