using Sector.Core;

namespace BrokerDataClasses.Spr
{
    public partial class sprParticipantsVEDRec
    {
        /// <summary>
        /// Кем выдан документ личности участника; хранится и в колонке записи, как вид документа.
        /// </summary>
        [NeedSave]
        public string IdentityCardOrganizationName
        {
            get { return IdentityCard.OrganizationName; }
            set { IdentityCard.OrganizationName = value; }
        }
    }
}
