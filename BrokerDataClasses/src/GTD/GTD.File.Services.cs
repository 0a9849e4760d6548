using System.IO;
using System.Xml;

namespace BrokerDataClasses
{
    public partial class GTD
    {
        /// <summary>
        /// Пишет документ (элементы без корня, как XmlProperties) в файл документа.
        /// </summary>
        public void DoSerialize2(TextWriter writer)
        {
            writer.Write(BuildXmlProperties());
        }

        /// <summary>
        /// Заполняет документ из узла файла (его элементы - XML документа); товары принадлежат ему, как после чтения файла.
        /// </summary>
        public void LoadFromXmlNode(XmlNode node)
        {
            DocumentXml.Load(this, node.InnerXml);
            LinkLoadedGoodys();
        }
    }
}
