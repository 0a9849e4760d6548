using System.Threading.Tasks;
using BrokerDataClasses.AiDos.Models;

namespace BrokerDataClasses.AiDos
{
    /// <summary>
    /// Клиент профиля пользователя Портала.
    /// </summary>
    public interface IAiDosClient
    {
        Task<ProfileResponse> GetProfile(string accessToken);
    }
}
