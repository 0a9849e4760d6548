using System.Threading.Tasks;

namespace Broker
{
    /// <summary>
    /// Заглушка сетевого сервиса справочников (его адреса и протокола в репозитории нет): позиций ГСВС и справок по товару не возвращает.
    /// </summary>
    public class CatalogsService : ICatalogsService
    {
        public Task<GSVSItemsResult> GetGSVSItems()
        {
            return Task.FromResult(new GSVSItemsResult());
        }

        /// <summary>
        /// Справки нет: страница только сообщает об этом.
        /// </summary>
        public Task<string> GetGoodsHelp(BrokerDataClasses.Service.GoodsHelpDirection direction, string tnved, System.DateTime date, bool onlyActual)
        {
            return Task.FromResult("<html><body>Сервис справки по товару недоступен.</body></html>");
        }

        public Task DownloadGetGoodsHelpPdf(BrokerDataClasses.Service.GoodsHelpDirection direction, string tnved, System.DateTime date, bool onlyActual, string fileName)
        {
            throw new System.NotSupportedException("Сервис справки по товару недоступен.");
        }
    }
}
