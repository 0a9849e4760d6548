using BrokerDataClasses.Spr;

namespace BrokerDataClasses
{
    public partial class IdentityCard
    {
        /// <summary>
        /// Выбор из справочника «Кем выдан документ, удостоверяющий личность»: наименование
        /// выдавшей организации.
        /// </summary>
        public override void Assign(object source)
        {
            if (source is sprChDocWhoGiveRec rec)
            {
                OrganizationName = rec.Name;
                DoPropertyChanged(nameof(OrganizationName));
            }
            else
            {
                base.Assign(source);
            }
        }
    }
}
