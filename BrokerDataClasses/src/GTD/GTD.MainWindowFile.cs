using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;

namespace BrokerDataClasses
{
    /// <summary>
    /// Файл ДТ (.xd3): корень Root с заголовком DocumentType/Date/Version/FileType, в нём элементы
    /// XmlProperties декларации и (при выгрузке из базы) связанные документы в RelationsDocuments.
    /// </summary>
    public partial class GTD
    {
        /// <summary>
        /// Заполняет декларацию из файла .xd3 (связанные документы файла берёт FileService).
        /// </summary>
        public void LoadFromFile(string fileName)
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
            if ((DocumentType)Convert.ToInt32(root.GetAttribute("DocumentType")) != DocumentType.Declaration)
                throw new Exception("Открываемый файл не является файлом ДТ");
            XmlNode relations = root.SelectSingleNode("RelationsDocuments");
            if (relations != null)
                root.RemoveChild(relations);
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
        /// Товары, взятые из XML, принадлежат этой декларации и нумеруются ею.
        /// </summary>
        internal void LinkLoadedGoodys()
        {
            Goodys = new GoodysList<GTDGoody>(Goodys);
            ListGoodys = new GoodysList<GTDGoody>(ListGoodys);
            NumberGoodys();
            foreach (GTDGoody goody in Goodys.Concat(ListGoodys))
            {
                goody.MainObject = this;
                goody.SetBoxesOwner();
            }
            if (TableCosts != null)
                TableCosts.MainObject = this;
        }

        /// <summary>
        /// Пишет файл .xd3 из XmlProperties декларации (ещё не построенные - по текущим данным).
        /// Имя без папки при inTempFolder кладётся во временную папку. Возвращает путь файла.
        /// </summary>
        public Task<string> SaveToFileFromXmlProperties(string fileName, bool inTempFolder = false)
        {
            string xml = string.IsNullOrEmpty(XmlProperties) ? BuildXmlProperties() : XmlProperties;
            return Task.Run(() =>
            {
                string path = inTempFolder && !Path.IsPathRooted(fileName) ? Path.Combine(Path.GetTempPath(), fileName) : fileName;
                string text = string.Format("<Root DocumentType=\"{0}\" Date=\"{1}\" Version=\"{2}\" FileType=\"{3}\">\r\n{4}\r\n</Root>",
                    (int)DocumentType.Declaration, DateTime.Today.ToString("dd.MM.yyyy", Core.FormatInfo.DateTimeFormat), 4,
                    (int)Sector.Core.FileType.Xml, xml);
                Core.FileUtils.WriteXD3(path, text);
                return path;
            });
        }
    }
}
