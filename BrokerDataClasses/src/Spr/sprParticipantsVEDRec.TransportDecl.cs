using Sector.Core;

namespace BrokerDataClasses.Spr
{
    public partial class sprParticipantsVEDRec
    {
        /// <summary>Участник - таможенный представитель.</summary>
        [NeedSave]
        public bool IsCustomsDelegate { get; set; }
    }
}
