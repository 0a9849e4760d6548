using System.Threading.Tasks;

namespace BrokerDataClasses.Service
{
    /// <summary>
    /// Установка программы «Эксперт ВЭД» из окна предложения: загрузка дистрибутива и запуск установщика.
    /// </summary>
    public interface IPromoService
    {
        /// <summary>
        /// Дистрибутив уже загружен.
        /// </summary>
        bool CheckDistributiveDownloaded();

        /// <summary>
        /// Загружает дистрибутив, показывая ход загрузки.
        /// </summary>
        Task GetPromoSectorVed(IProgressWithTimeRemaining progress);

        /// <summary>
        /// Запускает установщик; false - не запустился.
        /// </summary>
        bool RunSectorVedInstaller();
    }
}
