using System.Xml.Serialization;
using Sector.Core;

namespace BrokerDataClasses.Transit
{
    /// <summary>
    /// Товар ТД; MainObject - декларация.
    /// </summary>
    public partial class TDGoody : SaveObject
    {
        private string fRestrictionSign_lorlavio;

        public int GoodyNum { get; set; }

        /// <summary>
        /// Код ТН ВЭД.
        /// </summary>
        public string g33_1 { get; set; }

        /// <summary>
        /// Выбранные меры нетарифного регулирования через ";".
        /// </summary>
        public string RestrictionSign_lorlavio
        {
            get { return fRestrictionSign_lorlavio; }
            set
            {
                fRestrictionSign_lorlavio = value;
                DoPropertyChanged(nameof(RestrictionSign_lorlavio));
                DoPropertyChanged(nameof(RestrictionSign_sum));
            }
        }

        /// <summary>
        /// Признаки мер для графы 33 на форме: выбранные меры через ";".
        /// </summary>
        [XmlIgnore]
        public string RestrictionSign_sum
        {
            get { return fRestrictionSign_lorlavio; }
        }

        public G40 g40 { get; set; } = new G40();
    }
}
