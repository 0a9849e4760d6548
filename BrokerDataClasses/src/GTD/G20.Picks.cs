using BrokerDataClasses.Spr;
using Sector.Core;

namespace BrokerDataClasses
{
    public partial class G20 : SaveObject
    {
        /// <summary>
        /// Выбор из справочника «Условия поставки»: код записи в код графы; место поставки (Name)
        /// остаётся введённым.
        /// </summary>
        public override void Assign(object source)
        {
            if (source is sprKWRec terms)
            {
                Code = terms.Code;
                DoPropertyChanged(nameof(Code));
            }
            else
            {
                base.Assign(source);
            }
        }
    }
}
