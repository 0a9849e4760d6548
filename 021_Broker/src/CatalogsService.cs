using System.Threading.Tasks;
using GoodsInfo;
using GoodsInfo.Domain;

namespace Broker
{
    /// <summary>
    /// Сервис справочников: позиций ГСВС не возвращает (адреса и протокола сетевого сервиса в репозитории нет), справку по
    /// товару строит по справочникам базы (GoodsInfo.ProductInfoBuilder); PDF справки недоступен.
    /// </summary>
    public class CatalogsService : ICatalogsService
    {
        public Task<GSVSItemsResult> GetGSVSItems()
        {
            return Task.FromResult(new GSVSItemsResult());
        }

        /// <summary>
        /// Ставки, сборы и меры нетарифного регулирования кода на дату (с историей, если не только действующие).
        /// </summary>
        public Task<string> GetGoodsHelp(BrokerDataClasses.Service.GoodsHelpDirection direction, string tnved, System.DateTime date, bool onlyActual)
        {
            var data = new GoodsInfo.ProductInfo.InputData
            {
                Direction = direction == BrokerDataClasses.Service.GoodsHelpDirection.Export ? GtdDirectionEnum.Export : GtdDirectionEnum.Import,
                Tnved = tnved,
                Date = date,
                IsShowHistory = !onlyActual,
                AppName = BrokerDataClasses.AppData.AppName,
                AppVer = BrokerDataClasses.AppData.ShortVERSION()
            };
            var options = new ProductInfoViewOptions { Title = "Справка по товару", ShowRates = true, ShowSbor = true, ShowMeras = true };
            return Task.Run(() => ProductInfoBuilder.GetHTML(Sector.Core.MSSQLUtils.ConnectionString, data, options));
        }

        /// <summary>
        /// PDF справки не строится: NotSupportedException с текстом для пользователя.
        /// </summary>
        public Task DownloadGetGoodsHelpPdf(BrokerDataClasses.Service.GoodsHelpDirection direction, string tnved, System.DateTime date, bool onlyActual, string fileName)
        {
            throw new System.NotSupportedException("Данная функция не доступна!");
        }
    }
}
