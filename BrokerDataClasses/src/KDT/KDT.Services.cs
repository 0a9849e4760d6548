using Core;

namespace BrokerDataClasses.KDT
{
    public partial class KDT
    {
        public KDT()
        {
            gB = new GBKdt(this);
        }

        /// <summary>
        /// КДТ к декларации dt вида type; progress - ход загрузки.
        /// </summary>
        public KDT(GTD dt, KDTType type = 0, IProgress progress = null)
            : this()
        {
            DT = dt;
            KDTType = type;
        }

        /// <summary>
        /// Исходная ДТ.
        /// </summary>
        public GTD DT { get; set; }

        public KDTType KDTType { get; set; }

        /// <summary>
        /// Графа А исходной ДТ для электронной копии КДТ.
        /// </summary>
        public GA ElGADT { get; set; }

        /// <summary>
        /// Графа 54 исходной ДТ для электронной копии КДТ.
        /// </summary>
        public G54 g50_g54_el { get; set; }
    }
}
