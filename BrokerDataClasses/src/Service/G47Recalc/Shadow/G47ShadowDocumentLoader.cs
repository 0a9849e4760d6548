using System;
using System.IO;
using System.Text;
using System.Xml;
using BrokerDataClasses.KTS;

namespace BrokerDataClasses.Service.G47Recalc.Shadow
{
    /// <summary>
    /// Документ задания из его файла: XML документа без корня (как XmlProperties), возможно с BOM.
    /// </summary>
    public static class G47ShadowDocumentLoader
    {
        /// <summary>
        /// Заполняет ДТ (КДТ, КДТ КТС) из файла и даёт ей id, чтобы копия не совпала с открытым документом.
        /// </summary>
        public static T LoadGtd<T>(T gtd, string file, Guid id) where T : GTD
        {
            gtd.LoadFromXmlDocument(Parse(file));
            gtd.ID = id;
            return gtd;
        }

        public static KTS2 LoadKts(KTS2 kts, string file, Guid id)
        {
            kts.LoadFromXmlNode(Parse(file).DocumentElement);
            kts.ID = id;
            return kts;
        }

        private static XmlDocument Parse(string file)
        {
            var doc = new XmlDocument();
            doc.LoadXml("<Root>" + File.ReadAllText(file, Encoding.UTF8).TrimStart('\uFEFF') + "</Root>");
            return doc;
        }
    }
}
