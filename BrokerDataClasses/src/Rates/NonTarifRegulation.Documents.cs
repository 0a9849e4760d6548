using System;
using System.ComponentModel;

namespace BrokerDataClasses
{
    public static partial class NonTarifRegulation
    {
        /// <summary>
        /// Меры нетарифного регулирования для кода ТН ВЭД (direction: 1 - вывоз, 2 - ввоз) на дату.
        /// Перечня мер в репозитории нет (заглушка, как IsCodeInApp1): мер не найдено.
        /// </summary>
        public static BindingList<NonTarifRegulationItem> SelectNR(int direction, string regimeCode, string tnved, DateTime date, bool onlyActual)
        {
            return new BindingList<NonTarifRegulationItem>();
        }
    }
}
