// Plain stand-in of the absent customs-payment engine: rate selection with a request cache, the combined excise split and the special-zone anti-dumping cache are not in the repository.
using System.Collections.Generic;
using System.ComponentModel;

namespace BrokerDataClasses
{
    public partial class GTDGoody
    {
        /// <summary>
        /// Сброс кэша антидемпинговых ставок товаров СТЗ. Заглушка его не ведёт: сбрасывать нечего.
        /// </summary>
        public static void ClearStzAntidumpingCache()
        {
        }

        /// <summary>
        /// Подбор ставок с кэшем запросов ставок (cache - ставки по ключу запроса, общие для товаров).
        /// Каталога ставок нет: как GetRates(force), ставки не меняются, строки графы 47 пересчитываются.
        /// </summary>
        public void GetRates(Dictionary<RateRequestKey, BindingList<RateInfo>> cache, bool force)
        {
            GetRates(force);
        }

        /// <summary>
        /// Строки графы 47 по комбинированной ставке акциза (строка index) в comboList. Правил
        /// расчёта в репозитории нет: строки не добавляются.
        /// </summary>
        private void MakeComboExcise(int index, List<G47Item> comboList)
        {
        }
    }
}
