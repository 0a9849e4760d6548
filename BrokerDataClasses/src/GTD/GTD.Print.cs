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
    }
}
