/*
 * Fills the identification data from a pick: another ITN is copied field by field, a KATO record
 * sets Kato, a person-category record sets Kat, and any other source falls back to the base
 * SaveObject.Assign.
 */
using BrokerDataClasses.Spr;
using Sector.Core;

namespace BrokerDataClasses
{
    public partial class ITN : SaveObject
    {
        /// <summary>
        /// Выбор из справочников КАТО и категорий: код записи в КАТО или в категорию лица.
        /// </summary>
        public override void Assign(object source)
        {
            switch (source)
            {
                case ITN itn:
                    // The variable is typed ITN, so this call binds to Assign(ITN) rather than
                    // back into this method.
                    Assign(itn);
                    break;
                case sprKatoRec kato:
                    Kato = kato.Code;
                    DoPropertyChanged(nameof(Kato));
                    break;
                case sprKategoriiRec category:
                    Kat = category.Code;
                    DoPropertyChanged(nameof(Kat));
                    break;
                default:
                    base.Assign(source);
                    break;
            }
        }
    }
}
