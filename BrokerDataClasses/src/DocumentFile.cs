using System;
using System.Xml;

namespace BrokerDataClasses
{
    /// <summary>
    /// Файл документа главного окна (.xd3 и файлы автосохранения): корень Root с заголовком
    /// DocumentType/Date/Version/FileType, в нём элементы XML документа (как столбец XmlProperties).
    /// </summary>
    internal static class DocumentFile
    {
        public static void Write(string fileName, DocumentType type, string xml)
        {
            string text = string.Format("<Root DocumentType=\"{0}\" Date=\"{1}\" Version=\"{2}\" FileType=\"{3}\">\r\n{4}\r\n</Root>",
                (int)type, DateTime.Today.ToString("dd.MM.yyyy", Core.FormatInfo.DateTimeFormat), 4, (int)Sector.Core.FileType.Xml, xml);
            Core.FileUtils.WriteXD3(fileName, text);
        }

        /// <summary>
        /// Корень файла документа вида type без связанных документов (RelationsDocuments).
        /// </summary>
        public static XmlElement Read(string fileName, DocumentType type)
        {
            var doc = new XmlDocument { XmlResolver = null };
            string text = Core.FileUtils.ReadXD3(fileName);
            if (string.IsNullOrEmpty(text))
                doc.Load(fileName);
            else
                doc.LoadXml(text);
            XmlElement root = doc.DocumentElement;
            if (root == null || !root.HasAttribute("DocumentType"))
                throw new Exception("У открываемого файла не найден заголовок");
            if ((DocumentType)Convert.ToInt32(root.GetAttribute("DocumentType")) != type)
                throw new Exception("Открываемый файл не является файлом документа " + type);
            XmlNode relations = root.SelectSingleNode("RelationsDocuments");
            if (relations != null)
                root.RemoveChild(relations);
            return root;
        }
    }
}
