/*
 * Runs FenneNia's installer helper and file logger without the internet, then runs its Java
 * download step against an HttpListener on the loopback address. InstallHelper is set up through
 * static properties (InstallDir, JavaSetupUrl, JavaSetupPath), and the steps read them when they
 * run. Log checks read back the newest setup_*.log in the logger's folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using FenneNia.Utils;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Tests
{
    [TestClass]
    public class FenneNiaTests
    {
        /// <summary>
        /// logger.FilePath is used as a folder. The file with the latest write time is taken, so
        /// the check reads the log just written even when older setup logs lie beside it. Last
        /// throws if the folder holds no setup log.
        /// </summary>
        private static string LastLog(FileLogger logger)
        {
            return File.ReadAllText(new DirectoryInfo(logger.FilePath).GetFiles("setup_*.log").OrderBy(f => f.LastWriteTimeUtc).Last().FullName);
        }

        [TestMethod]
        public void StepsAndLogRunWithoutNetwork()
        {
            // GetSteps is awaited with .Result and a progress callback that does nothing. The
            // assertion pins the key order: download, install Java, install Lorlavio.
            var steps = InstallHelper.GetSteps(p => { }).Result;
            CollectionAssert.AreEqual(new[] { InstallSteps.DownloadJavaExe, InstallSteps.InstallJava, InstallSteps.InstallLorlavio }, steps.Keys.ToArray());

            string dir = Path.Combine(Path.GetTempPath(), "fennenia-" + Guid.NewGuid());
            // InstallDir points at a fresh temp folder that does not exist yet, so the first check
            // must find nothing. Writing any file at LorlavioPath, even a bare jnlp stub, must
            // make it true.
            InstallHelper.InstallDir = dir;
            Assert.IsFalse(InstallHelper.CheckLorlavioInstalled());
            Directory.CreateDirectory(dir);
            File.WriteAllText(InstallHelper.LorlavioPath, "<jnlp/>");
            Assert.IsTrue(InstallHelper.CheckLorlavioInstalled());

            var logger = FileLogger.GetLogger();
            logger.LogText("проверка журнала");
            // The outer exception carries an inner one, and both messages must appear at the start
            // of a line, so the logger is expected to write the inner chain too.
            logger.LogException(new AggregateException(new InvalidOperationException("внешняя", new Exception("внутренняя"))));
            string log = LastLog(logger);
            StringAssert.Contains(log, "]\t: проверка журнала");
            StringAssert.Contains(log, "\nвнешняя");
            StringAssert.Contains(log, "\nвнутренняя");
        }

        [TestMethod]
        public void DownloadStepFetchesFromLocalServer()
        {
            // A TcpListener on port 0 gets a free port from the system. It is stopped at once so
            // the HttpListener below can register the same port in its prefix.
            var port = new TcpListener(IPAddress.Loopback, 0);
            port.Start();
            string url = "http://127.0.0.1:" + ((IPEndPoint)port.LocalEndpoint).Port + "/";
            port.Stop();
            // The 100000-byte body repeats the values 0 to 255, so a short or shuffled copy fails
            // the byte-for-byte comparison.
            byte[] setup = Enumerable.Range(0, 100000).Select(i => (byte)i).ToArray();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(url);
                listener.Start();
                // The server loop runs on a pool thread while the using block keeps the listener
                // open. Only /jre-setup.exe gets the body, and any other path gets a 404 with no
                // body.
                Task.Run(() =>
                {
                    while (listener.IsListening)
                    {
                        var context = listener.GetContext();
                        if (context.Request.Url.AbsolutePath == "/jre-setup.exe")
                        {
                            context.Response.ContentLength64 = setup.Length;
                            context.Response.OutputStream.Write(setup, 0, setup.Length);
                        }
                        else
                        {
                            context.Response.StatusCode = 404;
                        }
                        context.Response.Close();
                    }
                });

                // -1 means no progress report has arrived yet. After a full download the last
                // report must be exactly 100.
                double last = -1;
                var steps = InstallHelper.GetSteps(p => last = p).Result;
                // The URL and target path are set after GetSteps has returned, so the step must
                // read them when it is invoked.
                InstallHelper.JavaSetupUrl = url + "jre-setup.exe";
                InstallHelper.JavaSetupPath = Path.Combine(Path.GetTempPath(), "jre-setup-" + Guid.NewGuid().ToString("N") + ".exe");
                Assert.IsTrue(steps[InstallSteps.DownloadJavaExe]().Result);
                CollectionAssert.AreEqual(setup, File.ReadAllBytes(InstallHelper.JavaSetupPath));
                Assert.AreEqual(100, last);

                InstallHelper.JavaSetupUrl = url + "missing.exe";
                // A 404 makes the step return false rather than throw, and the log records the
                // failure under the step's name.
                Assert.IsFalse(steps[InstallSteps.DownloadJavaExe]().Result);
                StringAssert.Contains(LastLog(FileLogger.GetLogger()), "Шаг DownloadJavaExe: ошибка");
            }
        }
    }
}
