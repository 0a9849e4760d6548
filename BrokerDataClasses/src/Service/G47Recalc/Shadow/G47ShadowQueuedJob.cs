using System.IO;

namespace BrokerDataClasses.Service.G47Recalc.Shadow
{
    /// <summary>
    /// Задание, взятое из очереди: его каталог, файлы документа и ДТ, журнал пересчётов и настройки.
    /// </summary>
    public class G47ShadowQueuedJob
    {
        public G47ShadowJob Job { get; set; }

        public string Folder { get; set; }

        public G47DocJournal Journal { get; set; }

        public DbProperty[] Settings { get; set; }

        public string XmlFile
        {
            get { return Path.Combine(Folder, G47ShadowQueue.DocFile); }
        }

        public string DtXmlFile
        {
            get { return Job.DtXmlFile == null ? null : Path.Combine(Folder, Job.DtXmlFile); }
        }
    }
}
