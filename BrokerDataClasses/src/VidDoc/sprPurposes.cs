using System.Collections.Generic;

namespace BrokerDataClasses.VidDoc
{
    /// <summary>
    /// Цели перемещения транспортного средства для декларации на транспорт (поле "Цель").
    /// Список справочника в репозитории не задан; здесь - основные цели перемещения.
    /// </summary>
    public class sprPurposes
    {
        public List<string> List { get; } = new List<string>
        {
            "Перевозка товаров",
            "Перевозка пассажиров",
            "Перемещение порожнего транспортного средства",
            "Ремонт (техническое обслуживание)"
        };
    }
}
