using BrokerDataClasses.Spr;

namespace BrokerDataClasses
{
    public partial class BranchDescription
    {
        /// <summary>
        /// КАТО и категория филиала, выбранные из справочника, хранятся в его ITN.
        /// </summary>
        public override void Assign(object source)
        {
            if (source is sprKatoRec || source is sprKategoriiRec)
            {
                ITN.Assign(source);
            }
            else
            {
                base.Assign(source);
            }
        }
    }
}
