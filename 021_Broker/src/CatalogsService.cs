using System.Threading.Tasks;

namespace Broker
{
    /// <summary>
    /// Заглушка сетевого сервиса справочников (его адреса и протокола в репозитории нет): позиций ГСВС не возвращает.
    /// </summary>
    public class CatalogsService : ICatalogsService
    {
        public Task<GSVSItemsResult> GetGSVSItems()
        {
            return Task.FromResult(new GSVSItemsResult());
        }
    }
}
