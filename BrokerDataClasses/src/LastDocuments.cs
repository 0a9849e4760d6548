using System;

namespace BrokerDataClasses
{
    /// <summary>
    /// Запись таблицы [LastDocuments]: недавно открытый документ.
    /// </summary>
    public class LastDocuments
    {
        public Guid ID { get; set; }

        public string Name { get; set; }

        public string Detail { get; set; }
    }
}
