using Sector.Account.Models.Ticket;

namespace Sector.Account.Models
{
    /// <summary>
    /// Класс работы с АРМ (ключ защиты).
    /// </summary>
    public sealed class Workplace :IWorkplace
    {
        /// <summary>
        /// The internal constructor means instances are built only inside this library, from ticket
        /// key data.
        /// </summary>
        internal Workplace()
        {
        }

        /// <summary>
        /// Идентификатор ключа АРМ
        /// </summary>
        public uint Id { get; set; }

        /// <summary>
        /// Номер АРМ
        /// </summary>
        public string Number { get; set; }

        /// <summary>
        /// Идентификатор станции АРМ
        /// </summary>
        public string StationId { get; set; }

        /// <summary>
        /// Тип АРМ
        /// </summary>
        public WorkplaceType WorkplaceType { get; set; }
    }
}
