using Sector.Core;

namespace BrokerDataClasses.KDTKTS
{
    /// <summary>
    /// КДТ с корректировкой таможенной стоимости; DT - исходная ДТ.
    /// </summary>
    public partial class KDTKTS : GTD
    {
        public GTD DT { get; set; }
    }
}
