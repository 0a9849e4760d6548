using System;

namespace BrokerDataClasses
{
    /// <summary>
    /// Строка списка последних документов стартовой страницы.
    /// </summary>
    public partial class LastDocData
    {
        public Guid ID { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Подробности (дата открытия и т. п.), как их хранит LastDocuments.Detail.
        /// </summary>
        public string Date { get; set; }
    }
}
