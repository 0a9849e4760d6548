using System.Threading.Tasks;

namespace Broker
{
    /// <summary>
    /// Сервис справочников (сетевой).
    /// </summary>
    public interface ICatalogsService
    {
        Task<GSVSItemsResult> GetGSVSItems();

        /// <summary>
        /// Справка по товару (HTML) для кода ТН ВЭД на дату.
        /// </summary>
        Task<string> GetGoodsHelp(BrokerDataClasses.Service.GoodsHelpDirection direction, string tnved, System.DateTime date, bool onlyActual);

        /// <summary>
        /// Та же справка в PDF, в файл fileName.
        /// </summary>
        Task DownloadGetGoodsHelpPdf(BrokerDataClasses.Service.GoodsHelpDirection direction, string tnved, System.DateTime date, bool onlyActual, string fileName);
    }
}
