using Sector.Core;

namespace BrokerDataClasses.KTS
{
    public partial class KTS2
    {
        /// <summary>
        /// Пишет файл документа (вид файла не меняет его содержимое: документ и заголовок).
        /// </summary>
        public override void SaveToFile(string fileName, FileType fileType)
        {
            SaveToFile(fileName);
        }
    }
}
