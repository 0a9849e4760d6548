using System;
using System.IO;
using System.Linq;

namespace BrokerDataClasses.Service.G47Recalc.Shadow
{
    /// <summary>
    /// Очередь заданий теневого пересчёта на диске: каталог задания в G47ShadowPaths.Queue с job.json,
    /// doc.xml, dt.xml (у КДТ/КТС), journal.json и settings.json; TryTake переносит его в Taken.
    /// </summary>
    public static class G47ShadowQueue
    {
        public const string JobFile = "job.json";
        public const string DocFile = "doc.xml";
        public const string DtFile = "dt.xml";
        public const string JournalFile = "journal.json";
        public const string SettingsFile = "settings.json";
        public const string ResultFile = "result.json";

        private static readonly object fLock = new object();

        /// <summary>
        /// Кладёт задание в очередь: writeXml пишет документ, writeDt (если есть) - его ДТ, в файлы по переданному пути.
        /// </summary>
        public static void Enqueue(G47ShadowJob job, Action<string> writeXml, Action<string> writeDt, G47DocJournal journal, DbProperty[] settings)
        {
            string folder = Path.Combine(G47ShadowPaths.Queue, job.JobId.ToString("N"));
            // Задание пишется вне очереди и переносится в неё целиком, чтобы TryTake не взял недописанное.
            string temp = Path.Combine(G47ShadowPaths.Incoming, job.JobId.ToString("N"));
            Directory.CreateDirectory(temp);
            Directory.CreateDirectory(G47ShadowPaths.Queue);
            writeXml(Path.Combine(temp, DocFile));
            job.DtXmlFile = null;
            if (writeDt != null)
            {
                writeDt(Path.Combine(temp, DtFile));
                job.DtXmlFile = DtFile;
            }
            G47ShadowJson.Write(Path.Combine(temp, JournalFile), journal);
            G47ShadowJson.Write(Path.Combine(temp, SettingsFile), settings);
            G47ShadowJson.Write(Path.Combine(temp, JobFile), job);
            Directory.Move(temp, folder);
        }

        /// <summary>
        /// Берёт в работу самое раннее задание, срок которого (NotBefore) наступил к now; null - таких нет.
        /// </summary>
        public static G47ShadowQueuedJob TryTake(DateTime now)
        {
            lock (fLock)
            {
                if (!Directory.Exists(G47ShadowPaths.Queue))
                    return null;
                var next = Directory.GetDirectories(G47ShadowPaths.Queue)
                    .Where(d => File.Exists(Path.Combine(d, JobFile)))
                    .Select(d => new { Folder = d, Job = G47ShadowJson.Read<G47ShadowJob>(Path.Combine(d, JobFile)) })
                    .Where(j => j.Job.NotBefore == null || j.Job.NotBefore <= now)
                    .OrderBy(j => j.Job.CapturedAt)
                    .FirstOrDefault();
                if (next == null)
                    return null;
                string folder = Path.Combine(G47ShadowPaths.Taken, Path.GetFileName(next.Folder));
                Directory.CreateDirectory(G47ShadowPaths.Taken);
                Directory.Move(next.Folder, folder);
                next.Job.TakenAt = now;
                next.Job.Attempts++;
                G47ShadowJson.Write(Path.Combine(folder, JobFile), next.Job);
                return new G47ShadowQueuedJob
                {
                    Job = next.Job,
                    Folder = folder,
                    Journal = G47ShadowJson.Read<G47DocJournal>(Path.Combine(folder, JournalFile)),
                    Settings = G47ShadowJson.Read<DbProperty[]>(Path.Combine(folder, SettingsFile))
                };
            }
        }

        /// <summary>
        /// Возвращает взятое задание в очередь не раньше notBefore.
        /// </summary>
        public static void Release(G47ShadowQueuedJob queued, DateTime notBefore)
        {
            queued.Job.NotBefore = notBefore;
            queued.Job.TakenAt = null;
            G47ShadowJson.Write(Path.Combine(queued.Folder, JobFile), queued.Job);
            string folder = Path.Combine(G47ShadowPaths.Queue, Path.GetFileName(queued.Folder));
            Directory.Move(queued.Folder, folder);
            queued.Folder = folder;
        }

        /// <summary>
        /// Завершает задание: сошедшееся удаляется, остальные с итогом (result.json) переносятся в Failed.
        /// </summary>
        public static void Complete(G47ShadowQueuedJob queued, G47ShadowResult result)
        {
            if (result.Outcome == G47ShadowOutcome.Matched)
            {
                Directory.Delete(queued.Folder, true);
                return;
            }
            G47ShadowJson.Write(Path.Combine(queued.Folder, ResultFile), result);
            string folder = Path.Combine(G47ShadowPaths.Failed, Path.GetFileName(queued.Folder));
            Directory.CreateDirectory(G47ShadowPaths.Failed);
            Directory.Move(queued.Folder, folder);
            queued.Folder = folder;
        }
    }
}
