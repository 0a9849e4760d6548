using System.Threading.Tasks;

namespace Broker
{
    /// <summary>
    /// Сервис справочников (сетевой).
    /// </summary>
    public interface ICatalogsService
    {
        Task<GSVSItemsResult> GetGSVSItems();
    }
}
