using System.Collections.Generic;
using System.Threading.Tasks;

namespace BrokerDataClasses.Service
{
    /// <summary>
    /// Пользователи входа по логину и паролю (таблица users базы данных).
    /// </summary>
    public interface ILegacyUserService
    {
        Task<IEnumerable<string>> GetLegacyUsersAsync();
    }
}
