using BrokerDataClasses.Spr;
using Sector.Core;

namespace BrokerDataClasses
{
    public partial class g36Item : SaveObject
    {
        /// <summary>
        /// Выбор из справочника «Льготы (преференции)»: код записи в код преференции.
        /// </summary>
        public override void Assign(object source)
        {
            if (source is sprPreferencyRec preference)
            {
                Code = preference.Code;
                DoPropertyChanged(nameof(Code));
            }
            else
            {
                base.Assign(source);
            }
        }
    }
}
