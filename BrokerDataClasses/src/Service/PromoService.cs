/*
 * Checks that the vendor site answers, downloads the installer into a per-user temp folder while
 * reporting progress and time left, and starts it. DistributivePath is the point all steps share:
 * the download writes beside it under a ".part" name and renames only when it finishes, so
 * CheckDistributiveDownloaded and RunSectorVedInstaller see either no file or a whole one. The
 * download is expected to come before running the installer; running without the file returns
 * false.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Sector.Core;

namespace BrokerDataClasses.Service
{
    /// <summary>
    /// Предложение программы «Эксперт ВЭД+» из окна запуска: проверка связи с сайтом
    /// производителя, загрузка дистрибутива во временную папку пользователя с ходом загрузки и
    /// запуск установщика.
    /// </summary>
    public class PromoService : IPromoService
    {
        /// <summary>Сайт производителя, с которого загружается дистрибутив.</summary>
        public const string Host = "https://www.vendor.example";

        /// <summary>Адрес дистрибутива на сайте.</summary>
        public const string DistributiveUrl = Host + "/software/ved/SectorVedSetup.exe";

        /// <summary>
        /// Куда загружается дистрибутив: %TEMP%\Sector\SectorVedSetup.exe.
        /// </summary>
        public static string DistributivePath
        {
            get { return Path.Combine(Path.GetTempPath(), "Sector", "SectorVedSetup.exe"); }
        }

        /// <summary>
        /// Сайт отвечает (любой ответ сервера); нет сети или сайта — false.
        /// </summary>
        public bool CheckHostAccessibility()
        {
            try
            {
                // A HEAD request with a five-second timeout asks for headers only; any reply, even
                // an error status, proves the site is reachable.
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Host);
                request.Method = "HEAD";
                request.Timeout = 5000;
                using (request.GetResponse())
                {
                    return true;
                }
            }
            catch (WebException ex) when (ex.Response != null)
            {
                // An error status still arrives as a WebException carrying a response, which is
                // disposed and counted as reachable; only failures with no response fall through
                // to false.
                ex.Response.Dispose();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Отмечает в статистике использования, что пользователь запросил «Эксперт ВЭД+».
        /// </summary>
        public void WritePromoExpertVedRequested()
        {
            MetricsService.Inc("promo_expert_ved_requested");
        }

        public bool CheckDistributiveDownloaded()
        {
            return File.Exists(DistributivePath);
        }

        /// <summary>
        /// Загружает дистрибутив во временный файл и, если загрузка не отменена, переносит его на
        /// место DistributivePath; отменённая или прерванная загрузка файла не оставляет.
        /// </summary>
        public async Task GetPromoSectorVed(IProgressWithTimeRemaining progress)
        {
            string target = DistributivePath;
            // Writing to the ".part" name means a half-downloaded file never sits at
            // DistributivePath.
            string part = target + ".part";
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            progress?.Start();
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(DistributiveUrl);
                using (WebResponse response = await request.GetResponseAsync())
                using (Stream input = response.GetResponseStream())
                using (FileStream output = File.Create(part))
                {
                    // ContentLength is -1 when the server sends no length; then total > 0 fails
                    // and no progress is reported, but the download still goes on.
                    long total = response.ContentLength;
                    long done = 0;
                    byte[] buffer = new byte[81920];
                    Stopwatch watch = Stopwatch.StartNew();
                    int read;
                    while ((read = await input.ReadAsync(buffer, 0, buffer.Length)) > 0)
                    {
                        // Cancellation is checked after each read and before the write, so the
                        // chunk just read is dropped and the loop ends; the rename below is then
                        // skipped.
                        if (progress != null && progress.IsCancel)
                        {
                            break;
                        }
                        await output.WriteAsync(buffer, 0, read);
                        done += read;
                        if (progress != null && total > 0)
                        {
                            double percent = done * 100.0 / total;
                            // Time left scales elapsed time by the share still to come: 2 MB of 10
                            // MB in 4 s gives 4 s × 8 / 2 = 16 s.
                            TimeSpan? remaining = done > 0 ? TimeSpan.FromTicks((long)(watch.Elapsed.Ticks * (double)(total - done) / done)) : (TimeSpan?)null;
                            progress.Refresh(percent, remaining);
                        }
                    }
                }
                if (progress == null || !progress.IsCancel)
                {
                    // File.Move fails when the destination exists, so an older installer is
                    // deleted first.
                    if (File.Exists(target))
                    {
                        File.Delete(target);
                    }
                    File.Move(part, target);
                }
            }
            finally
            {
                // Runs after success, cancel or exception: after a successful move the part file
                // is already gone, otherwise it is removed here; exceptions still reach the
                // caller.
                if (File.Exists(part))
                {
                    File.Delete(part);
                }
                progress?.Stop();
            }
        }

        public bool RunSectorVedInstaller()
        {
            try
            {
                if (!CheckDistributiveDownloaded())
                {
                    return false;
                }
                // UseShellExecute lets the shell start the executable; any failure to start, or a
                // null process, gives false instead of an exception.
                return Process.Start(new ProcessStartInfo(DistributivePath) { UseShellExecute = true }) != null;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
