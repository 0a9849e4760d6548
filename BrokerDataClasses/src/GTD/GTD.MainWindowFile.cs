using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Файл ДТ (.xd3): корень Root с заголовком DocumentType/Date/Version/FileType, в нём элементы
    /// XmlProperties декларации и (при выгрузке из базы) связанные документы в RelationsDocuments.
    /// КДТ и КДТ/КТС пишут и читают так же, со своим видом документа.
    /// </summary>
    public partial class GTD
    {
        /// <summary>
        /// Вид документа в заголовке его файла.
        /// </summary>
        protected virtual DocumentType FileDocumentType
        {
            get { return DocumentType.Declaration; }
        }

        /// <summary>
        /// Заполняет документ из его файла (связанные документы файла берёт FileService).
        /// </summary>
        public void LoadFromFile(string fileName)
        {
            var root = DocumentFile.Read(fileName, FileDocumentType);
            bool loading = IsDataLoading;
            IsDataLoading = true;
            try
            {
                DocumentXml.Load(this, root.InnerXml);
                LinkLoadedGoodys();
            }
            finally
            {
                IsDataLoading = loading;
            }
        }

        /// <summary>
        /// Пишет файл документа по текущим данным (так его пишет автосохранение).
        /// </summary>
        public void SaveToFile(string fileName)
        {
            DocumentFile.Write(fileName, FileDocumentType, BuildXmlProperties());
        }

        /// <summary>
        /// Пишет файл документа (вид файла не меняет его содержимое: документ и заголовок).
        /// </summary>
        public override void SaveToFile(string fileName, FileType fileType)
        {
            SaveToFile(fileName);
        }

        /// <summary>
        /// Товары (и графа B), взятые из XML, принадлежат этой декларации, нумеруются ею и считаются загруженными.
        /// </summary>
        internal void LinkLoadedGoodys()
        {
            Goodys = new GoodysList<GTDGoody>(Goodys);
            ListGoodys = new GoodysList<GTDGoody>(ListGoodys);
            NumberGoodys();
            LinkLoadedGoodys(this, Goodys.Concat(ListGoodys), TableCosts);
            Regime.MainObject = this;
            gB.MainObject = this;
        }

        /// <summary>
        /// Товары и таблица расходов costs, взятые из XML документа document (ДТ, КТС, расчёта обеспечения), принадлежат
        /// ему: графы товаров знают свой товар, товары считаются загруженными.
        /// </summary>
        internal static void LinkLoadedGoodys(SaveObject document, IEnumerable<GTDGoody> goodys, TableCosts costs)
        {
            if (costs != null)
                costs.MainObject = document;
            foreach (GTDGoody goody in goodys)
            {
                goody.MainObject = document;
                goody.SetBoxesOwner();
                goody.IsLoaded = true;
            }
        }

        /// <summary>
        /// Пишет файл .xd3 из XmlProperties декларации (ещё не построенные - по текущим данным).
        /// Имя без папки при inTempFolder кладётся во временную папку. Возвращает путь файла.
        /// </summary>
        public Task<string> SaveToFileFromXmlProperties(string fileName, bool inTempFolder = false)
        {
            string xml = string.IsNullOrEmpty(XmlProperties) ? BuildXmlProperties() : XmlProperties;
            DocumentType type = FileDocumentType;
            return Task.Run(() =>
            {
                string path = inTempFolder && !Path.IsPathRooted(fileName) ? Path.Combine(Path.GetTempPath(), fileName) : fileName;
                DocumentFile.Write(path, type, xml);
                return path;
            });
        }
    }
}
