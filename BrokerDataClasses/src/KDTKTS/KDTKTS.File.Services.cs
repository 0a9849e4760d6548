using Core;

namespace BrokerDataClasses.KDTKTS
{
    public partial class KDTKTS
    {
        public KDTKTS()
        {
            gB = new GBKDTKTS(this);
        }

        /// <summary>
        /// КДТ/КТС к декларации dt вида type; progress - ход загрузки.
        /// </summary>
        public KDTKTS(GTD dt, KDTType type = 0, IProgress progress = null)
            : this()
        {
            DT = dt;
            KDTType = type;
        }

        public KDTType KDTType { get; set; }

        /// <summary>
        /// Графа А исходной ДТ для электронной копии.
        /// </summary>
        public GA ElGADT { get; set; }

        /// <summary>
        /// Графа 54 исходной ДТ для электронной копии.
        /// </summary>
        public G54 g50_g54_el { get; set; }
    }
}
