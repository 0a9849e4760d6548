using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Sector.Core;

namespace BrokerDataClasses.Transit
{
    public partial class TD
    {
        /// <summary>Документ читается (события изменений не обрабатываются).</summary>
        [XmlIgnore]
        public bool IsDataLoading { get; set; }

        public string GetNumID()
        {
            return NumID ?? string.Empty;
        }

        /// <summary>
        /// Краткое описание ТД (тема отправки, описание в облаке): номер, декларант, число товаров.
        /// </summary>
        public string GetDescription()
        {
            return string.Join(", ", new[]
            {
                "ТД № " + GetNumID(),
                g2?.OrgName,
                "товаров: " + GoodyCount
            }.Where(s => !string.IsNullOrWhiteSpace(s)));
        }

        /// <summary>
        /// Пишет файл .xt3 (как SaveToFile); имя без папки при inTempFolder кладётся во временную
        /// папку. Возвращает путь файла.
        /// </summary>
        public Task<string> SaveToFileFromXmlProperties(string fileName, bool inTempFolder)
        {
            return Task.Run(() =>
            {
                string path = inTempFolder && !Path.IsPathRooted(fileName) ? Path.Combine(Path.GetTempPath(), fileName) : fileName;
                SaveToFile(path, FileType.XML);
                return path;
            });
        }
    }
}
