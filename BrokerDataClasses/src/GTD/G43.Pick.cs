using BrokerDataClasses.Spr;
using Sector.Core;

namespace BrokerDataClasses
{
    public partial class G43 : SaveObject
    {
        /// <summary>
        /// Выбор из справочников графы 43: код метода определения таможенной стоимости (38) в CodePlase,
        /// код результата контроля таможенной стоимости (39) в CodeR.
        /// </summary>
        public override void Assign(object source)
        {
            if (source is sprCustomeEvalukRec method)
            {
                CodePlase = method.Code;
                DoPropertyChanged(nameof(CodePlase));
            }
            else if (source is sprCCVresultRec result)
            {
                CodeR = result.Code;
                DoPropertyChanged(nameof(CodeR));
            }
            else
            {
                base.Assign(source);
            }
        }
    }
}
