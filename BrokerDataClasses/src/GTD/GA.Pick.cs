using BrokerDataClasses.Spr;
using Sector.Core;

namespace BrokerDataClasses
{
    public partial class GA : SaveObject
    {
        /// <summary>
        /// Выбор таможенного органа из справочника (точка выпуска): его код в графу А.
        /// </summary>
        public override void Assign(object source)
        {
            if (source is sprCustomsRec rec)
            {
                TO = rec.Code;
                ReCalcStringValue();
                DoPropertyChanged(nameof(TO));
            }
            else
            {
                base.Assign(source);
            }
        }
    }
}
