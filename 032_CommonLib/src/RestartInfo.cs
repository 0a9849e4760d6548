/*
 * Restarts the application with its state carried in a temporary JSON file. Restart serializes
 * RestartData and launches the current executable with /restart and the file path. It then shuts
 * the current application down. ParseRestartData reads such a file back.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using BrokerDataClasses;
using static BrokerDataClasses.Service.GTDService;
using Newtonsoft.Json;

namespace CommonLib
{
    public class DocumentInfo
    {
        public DocumentType Type { get; set; }
        public string Id { get; set; }
    }

    public class RestartData
    {
        public string Workplace { get; set; }
        public Guid UserId { get; set; }
        public string SqlServerConnectionString { get; set; }
        /// <summary>
        /// Список открытых документов. Может быть null, если информация об открытых документах отсутствует.
        /// </summary>
        public List<DocumentInfo> OpenDocuments { get; set; } = new List<DocumentInfo>();
        public int InitiatorProcessId { get; set; }
    }

    public static class AppRestarter
    {
        /// <summary>
        /// Returns null when the file does not exist or anything fails, and logs the failure. The
        /// file is deleted right after reading, and a failed delete does not stop parsing, so the
        /// data is normally used only once.
        /// </summary>
        public static RestartData ParseRestartData(string restartDataFile)
        {
            try
            {
                if (File.Exists(restartDataFile))
                {
                    var content = File.ReadAllText(restartDataFile);

                    try
                    {
                        File.Delete(restartDataFile);
                    }
                    catch { }

                    return JsonConvert.DeserializeObject<RestartData>(content);
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                Logger.GetLogger().LogException(ex);
                return null;
            }
        }

        public static void Restart(RestartData restartData)
        {
            var json = JsonConvert.SerializeObject(restartData);

            // GetTempFileName creates an empty unique file, which is then overwritten with the
            // JSON. The path is quoted in the arguments so spaces in it survive.
            var file = Path.GetTempFileName();
            File.WriteAllText(file, json);

            var process = new ProcessStartInfo
            {
                FileName = Process.GetCurrentProcess().MainModule.FileName,
                Arguments = "/restart /restart_data_file=\"" + file + "\"",
                UseShellExecute = false
            };
            Process.Start(process);
            Application.Current?.Shutdown();
        }
    }
}
