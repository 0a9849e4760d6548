using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using RepoLibrary;
using Sector.Core;

namespace BrokerDataClasses
{
    public partial class GTD
    {
        /// <summary>
        /// Печатная форма ДТ (шаблоны программы, см. DocumentPrint).
        /// </summary>
        public PrintDocument Print()
        {
            return PrintWithProgress(null);
        }

        /// <summary>
        /// Печатная форма ДТ; progress получает процент сформированных листов (0–100).
        /// </summary>
        public PrintDocument PrintWithProgress(IProgress<double> progress)
        {
            return DocumentPrint.Declaration(this, "Декларация на товары", Goodys.Cast<GTDGoody>().ToList(), progress);
        }

        /// <summary>
        /// Сколько раз сформирован отчёт бухгалтеру (хранится с документом).
        /// </summary>
        public int SbuhCount { get; set; }

        /// <summary>
        /// Отчёт бухгалтеру сформирован ещё раз.
        /// </summary>
        public void SbuhMakeCount()
        {
            SbuhCount++;
        }

        /// <summary>
        /// Краткое описание ДТ (тема отправки, описание в облаке): номер, декларант, режим, число товаров.
        /// </summary>
        public string GetDescription()
        {
            string number = string.IsNullOrEmpty(gA.StringValue) ? GetNumID() : gA.StringValue;
            return string.Join(", ", new[]
            {
                "ДТ № " + number,
                g14.OrgName,
                (Regime.DirectionName + " " + Regime.RegimeCode).Trim(),
                "товаров: " + Goodys.Count
            }.Where(s => !string.IsNullOrWhiteSpace(s)));
        }

        /// <summary>
        /// Пишет файл ДТ (.xd3: корень Root с видом документа и датой, внутри — XML документа) из
        /// сохранённого XmlProperties (несохранённый документ — из текущих данных). Имя без папки при
        /// inTempFolder кладётся во временную папку. Возвращает путь файла.
        /// </summary>
        public Task<string> SaveToFileFromXmlProperties(string fileName, bool inTempFolder)
        {
            string xml = string.IsNullOrEmpty(XmlProperties) ? BuildXmlProperties() : XmlProperties;
            return Task.Run(() =>
            {
                string path = inTempFolder && !Path.IsPathRooted(fileName) ? Path.Combine(Path.GetTempPath(), fileName) : fileName;
                Core.FileUtils.WriteXD3(path, FileText(xml));
                return path;
            });
        }

        private static string FileText(string xml)
        {
            return string.Format("<Root DocumentType=\"{0}\" Date=\"{1}\" Version=\"{2}\" FileType=\"{3}\">\r\n{4}\r\n</Root>",
                (int)DocumentType.Declaration, DateTime.Today.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture), 4, (int)FileType.XML, xml);
        }

        /// <summary>
        /// Читает ДТ из файла .xd3 (Root с элементами документа; связанные документы RelationsDocuments
        /// пропускаются).
        /// </summary>
        public void LoadFromFile(string fileName)
        {
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            document.LoadXml(Core.FileUtils.ReadXD3(fileName));
            if (document.DocumentElement == null || document.DocumentElement.Name != "Root")
                throw new Exception("Выбранный файл не является файлом декларации!");
            LoadFromXmlNode(document.DocumentElement);
        }

        /// <summary>
        /// Отчёт для «Свободного склада» (.cc): XML документа, подготовленный PrepareFreeStoreXml.
        /// Возвращает путь файла.
        /// </summary>
        public Task<string> SaveFreeStoreFile(string fileName)
        {
            string xml = BuildXmlProperties();
            return Task.Run(() =>
            {
                XDocument xdoc = XDocument.Parse("<Root>" + xml + "</Root>");
                PrepareFreeStoreXml(xdoc);
                using (XmlWriter writer = XmlWriter.Create(fileName, new XmlWriterSettings { Encoding = new UTF8Encoding(false), Indent = true }))
                {
                    xdoc.Save(writer);
                }
                return fileName;
            });
        }

        /// <summary>
        /// Готовит XML для «Свободного склада»: графа 9 убирается; у описания товара без исходной
        /// стоимости по счёту (OriginalInvoiceCost пуст или 0) она берётся из данных спецификации
        /// (метка GtmSecretTags «SpecificationData»: атрибут InvoiceCostTS, иначе сумма InvoiceCost
        /// её товаров Product). Прочие графы (режим, 2, 22, 37, 44, 47...) остаются для слияния.
        /// </summary>
        private static void PrepareFreeStoreXml(XDocument xdoc)
        {
            xdoc.Descendants("g9").Remove();
            foreach (XElement item in xdoc.Descendants("GoodsGroupDescription").Elements("List").Elements("Item"))
            {
                XElement original = item.Element("OriginalInvoiceCost");
                if (original != null && ParseDecimal(original.Value) != 0)
                    continue;
                XElement tag = item.Elements("GtmSecretTags").Elements("Item")
                    .FirstOrDefault(t => (string)t.Element("Name") == "SpecificationData");
                if (tag == null || string.IsNullOrWhiteSpace((string)tag.Element("Value")))
                    continue;
                XElement data = XElement.Parse((string)tag.Element("Value"));
                decimal cost = data.Attribute("InvoiceCostTS") != null
                    ? ParseDecimal(data.Attribute("InvoiceCostTS").Value)
                    : data.Descendants("Product").Elements("InvoiceCost").Sum(e => ParseDecimal(e.Value));
                string text = cost.ToString(CultureInfo.InvariantCulture);
                if (original != null)
                    original.Value = text;
                else
                    item.AddFirst(new XElement("OriginalInvoiceCost", text));
            }
        }

        private static decimal ParseDecimal(string text)
        {
            decimal value;
            return decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out value) ? value : 0;
        }
    }
}
