using System.IO;
using System.Linq;
using System.Xml;
using Core;

namespace BrokerDataClasses.PaymentGuaranteeCalculation
{
    public partial class PGC
    {
        public PGC()
        {
        }

        /// <summary>
        /// РОП к декларации dt по КДТ вида type; progress - ход загрузки.
        /// </summary>
        public PGC(GTD dt, KDTType type, IProgress progress = null)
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
        /// Графа А исходной ДТ для электронной копии.
        /// </summary>
        public GA ElGADT { get; set; }

        /// <summary>
        /// Графа 54 исходной ДТ для электронной копии.
        /// </summary>
        public G54 g50_g54_el { get; set; }

        public void DoSerialize2(TextWriter writer)
        {
            writer.Write(BuildXmlProperties());
        }

        /// <summary>
        /// Заполняет расчёт обеспечения из узла файла (его элементы - XML документа); товары принадлежат ему, как товары ДТ.
        /// </summary>
        public void LoadFromXmlNode(XmlNode node)
        {
            DocumentXml.Load(this, node.InnerXml);
            GTD.LinkLoadedGoodys(this, Goodys.Concat(ListGoodys), TableCosts);
        }
    }
}
