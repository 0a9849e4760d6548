using System.Collections.Generic;
using Sector.Core;

namespace BrokerDataClasses.KDTKTS
{
    /// <summary>
    /// КДТ с корректировкой таможенной стоимости; DT - исходная ДТ.
    /// </summary>
    public class KDTKTS : SaveObject
    {
        public GA gA { get; set; } = new GA();

        public G54 g50_g54 { get; set; } = new G54();

        public bool VTO_sign { get; set; }

        public GTD DT { get; set; }

        public List<KDTKTSGoody> Goodys { get; set; } = new List<KDTKTSGoody>();
    }
}
