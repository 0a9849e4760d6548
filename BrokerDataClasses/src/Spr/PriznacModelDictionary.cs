using System.Collections.Generic;
using System.Linq;

namespace BrokerDataClasses.Spr
{
    /// <summary>
    /// Признаки представления документа графы 44. Код 0 - признак не указан (пустой выбор).
    /// Наименования записаны здесь: справочника признаков в репозитории нет.
    /// </summary>
    public static class PriznacModelDictionary
    {
        public static List<sprPriznacModel> GetAllSprPriznac()
        {
            return new List<sprPriznacModel>
            {
                new sprPriznacModel(0, ""),
                new sprPriznacModel(1, "документ представлен"),
                new sprPriznacModel(2, "документ не представлен: сведения получены из информационных систем"),
                new sprPriznacModel(3, "документ будет представлен после выпуска товаров"),
            };
        }

        /// <summary>
        /// Признаки без пустого выбора (для установки признака всем документам).
        /// </summary>
        public static List<sprPriznacModel> GetSprPriznacWithoutEmpty()
        {
            return GetAllSprPriznac().Where(p => p.Code != 0).ToList();
        }
    }
}
