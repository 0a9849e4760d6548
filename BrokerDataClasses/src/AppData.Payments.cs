using System;

namespace BrokerDataClasses
{
    public static partial class AppData
    {
        /// <summary>
        /// Служба ставок каталога (без каталога ставок - CatalogRatesService, ставок нет).
        /// </summary>
        public static IRatesService RatesService { get; set; } = new CatalogRatesService();

        /// <summary>
        /// Запрос к службе ставок.
        /// </summary>
        public static T UseRatesService<T>(Func<IRatesService, T> request)
        {
            return request(RatesService);
        }

        /// <summary>
        /// Версия справочника ценовой информации (с версии 3 в нём есть изготовитель и товарный знак); 0 - не известна.
        /// </summary>
        public static int CurrentPriceVersion { get; set; }

        /// <summary>
        /// Ценовая информация актуальна (справочник цен обновлён); иначе при ценах показывается предупреждение.
        /// </summary>
        public static bool ActualPriceInformation { get; set; }
    }
}
