/*
 * Keeps the sync journal as one JSON Lines file per declaration under a per-user local folder.
 * SaveEntry appends one serialised event per line, GetEntries reads a file back in event order,
 * and ClearOldEntries removes files not written for KeepDays days. All file work runs on the
 * thread pool under one static lock, so calls from any instance cannot interleave writes and
 * reads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using BrokerDataClasses.DeclarationSyncAudit.Enums;
using BrokerDataClasses.DeclarationSyncAudit.Models;
using Newtonsoft.Json;

namespace BrokerDataClasses.DeclarationSyncAudit
{
    /// <summary>
    /// Журнал синхронизации деклараций в файлах пользователя: по файлу на декларацию, событие - строка JSON.
    /// </summary>
    public class DeclarationAuditService : IDeclarationAuditService
    {
        /// <summary>
        /// Сколько дней хранятся записи журнала.
        /// </summary>
        public const int KeepDays = 30;

        private static readonly object Sync = new object();

        /// <summary>
        /// The folder is read at each call, so assigning it redirects later saves, reads and
        /// cleanups.
        /// </summary>
        public static string Folder { get; set; } = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "STS", "DeclarationAudit");

        public Task SaveEntry(DeclarationAuditAggregateModel entry)
        {
            return Task.Run(() =>
            {
                lock (Sync)
                {
                    // The folder is created on the first save; CreateDirectory does nothing if it
                    // already exists.
                    Directory.CreateDirectory(Folder);
                    File.AppendAllText(FileOf(entry.Audit.DeclarationId), JsonConvert.SerializeObject(entry) + Environment.NewLine, Encoding.UTF8);
                }
            });
        }

        public Task<IEnumerable<DeclarationAuditAggregateModel>> GetEntries(Guid declarationId)
        {
            return Task.Run(() =>
            {
                lock (Sync)
                {
                    string file = FileOf(declarationId);
                    if (!File.Exists(file))
                    {
                        return Enumerable.Empty<DeclarationAuditAggregateModel>();
                    }
                    // Blank lines, such as the one after the last newline, are skipped, and a
                    // malformed line makes deserialisation throw. Entries are sorted by EventDate
                    // rather than file order, and the list is built before the lock is released.
                    return File.ReadAllLines(file, Encoding.UTF8)
                        .Where(line => line.Length > 0)
                        .Select(JsonConvert.DeserializeObject<DeclarationAuditAggregateModel>)
                        .OrderBy(e => e.Audit.EventDate)
                        .ToList()
                        .AsEnumerable();
                }
            });
        }

        public Task ClearOldEntries()
        {
            return Task.Run(() =>
            {
                lock (Sync)
                {
                    if (!Directory.Exists(Folder))
                    {
                        return;
                    }
                    // Retention goes by the file's last write, not by entry dates. A file appended
                    // to within the last 30 days is kept whole, older events included.
                    DateTime border = DateTime.Now.AddDays(-KeepDays);
                    foreach (string file in Directory.GetFiles(Folder, "*.json"))
                    {
                        if (File.GetLastWriteTime(file) < border)
                        {
                            File.Delete(file);
                        }
                    }
                }
            });
        }

        public DeclarationAuditSource DeclarationSaveActionToSource(DeclarationSaveAction action)
        {
            // Every save action maps to BrokerSave; the argument is not read.
            return DeclarationAuditSource.BrokerSave;
        }

        private static string FileOf(Guid declarationId)
        {
            return Path.Combine(Folder, declarationId + ".json");
        }
    }
}
