using BrokerDataClasses.Spr;
using Sector.Core;

namespace BrokerDataClasses
{
    public partial class G37 : SaveObject
    {
        /// <summary>
        /// Выбор процедуры из справочника «Виды таможенных процедур»: её код в первую часть графы.
        /// </summary>
        public override void Assign(object source)
        {
            if (source is sprRegimeRec regime)
            {
                G37_1 = regime.Code;
                DoPropertyChanged(nameof(G37_1));
            }
            else
            {
                base.Assign(source);
            }
        }
    }
}
