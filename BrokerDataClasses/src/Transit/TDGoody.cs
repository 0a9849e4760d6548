using Sector.Core;

namespace BrokerDataClasses.Transit
{
    /// <summary>
    /// Товар ТД; MainObject - декларация.
    /// </summary>
    public partial class TDGoody : SaveObject
    {
        public int GoodyNum { get; set; }

        /// <summary>
        /// Код ТН ВЭД.
        /// </summary>
        public string g33_1 { get; set; }

        /// <summary>
        /// Выбранные меры нетарифного регулирования через ";".
        /// </summary>
        public string RestrictionSign_lorlavio { get; set; }

        public G40 g40 { get; set; } = new G40();
    }
}
