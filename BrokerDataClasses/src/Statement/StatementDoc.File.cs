using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace BrokerDataClasses.Statement
{
    /// <summary>
    /// Заявление как файл .st3: элемент StatementDoc (XmlSerializer) в корне Root с заголовком
    /// DocumentType/Date/Version/FileType; тот же элемент хранит столбец XmlProperties в базе.
    /// </summary>
    public partial class StatementDoc
    {
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(StatementDoc));

        /// <summary>Вид документа в заголовке файла .st3 (его же пишет выгрузка из списка заявлений).</summary>
        private const int FileDocumentType = 9;

        /// <summary>Документ как XML (элемент StatementDoc без заголовка).</summary>
        public string ToXml()
        {
            XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
            namespaces.Add(string.Empty, string.Empty);
            StringBuilder text = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true, Indent = true }))
            {
                Serializer.Serialize(writer, this, namespaces);
            }
            return text.ToString();
        }

        /// <summary>Документ из XML, записанного ToXml; товары и документы снова принадлежат ему.</summary>
        public static StatementDoc FromXml(string xml)
        {
            using (StringReader reader = new StringReader(xml))
            {
                StatementDoc doc = (StatementDoc)Serializer.Deserialize(reader);
                foreach (StatementGoody goody in doc.G8)
                    goody.MainObject = doc;
                foreach (DocInfo info in doc.G7DocList)
                    info.MainObject = doc;
                return doc;
            }
        }

        public void SaveToFile(string fileName)
        {
            string text = string.Format("<Root DocumentType=\"{1}\" Date=\"{2}\" Version=\"{3}\" FileType=\"{4}\">\r\n{0}\r\n</Root>",
                ToXml(), FileDocumentType, DateTime.Today.ToString("dd.MM.yyyy", Core.FormatInfo.DateTimeFormat), 1, 2);
            Core.FileUtils.WriteXD3(fileName, text);
        }

        /// <summary>Берёт графы и товары из файла .st3; ключ и владелец - те, что в файле.</summary>
        public void LoadFromFile(string fileName)
        {
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            document.Load(fileName);
            XmlElement root = document.DocumentElement;
            XmlNode node = root?.SelectSingleNode("StatementDoc");
            if (root == null || root.GetAttribute("DocumentType") != FileDocumentType.ToString() || node == null)
                throw new Exception("Открываемый файл не является файлом заявления");
            CopyFrom(FromXml(node.OuterXml));
        }

        /// <summary>Берёт все сериализуемые свойства другого заявления; товары и документы снова принадлежат этому.</summary>
        private void CopyFrom(StatementDoc source)
        {
            foreach (System.Reflection.PropertyInfo property in typeof(StatementDoc).GetProperties())
            {
                if (property.CanWrite && property.GetSetMethod() != null && property.GetIndexParameters().Length == 0
                    && !property.IsDefined(typeof(XmlIgnoreAttribute), true))
                    property.SetValue(this, property.GetValue(source, null), null);
            }
            foreach (StatementGoody goody in G8)
                goody.MainObject = this;
            foreach (DocInfo info in G7DocList)
                info.MainObject = this;
        }
    }
}
