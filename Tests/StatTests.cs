/*
 * Tests the StatCollector client against stub IStatService implementations that WCF hosts
 * in-process on a loopback BasicHttp endpoint without security. Each test picks a free port, opens
 * a ServiceHost for a stub, makes one client call and closes the host. It then checks either the
 * result the client returned or the data the stub captured. The stubs implement only the operation
 * their test uses and throw NotSupportedException from the rest.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Stat.Client;
using Stat.Service;

namespace Tests
{
    [TestClass]
    public class StatTests
    {
        /// <summary>A StatService URL on a loopback port that is free now.</summary>
        private static string FreeStatServiceUrl()
        {
            // Port 0 lets the OS choose an unused port; the listener is stopped right away so the
            // ServiceHost can bind that same port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string url = "http://127.0.0.1:" + port + "/StatService.svc";
            return url;
        }

        [TestMethod]
        public void PingReachesStatService()
        {
            string url = FreeStatServiceUrl();

            using (var host = new ServiceHost(typeof(EchoStatService)))
            {
                host.AddServiceEndpoint(typeof(IStatService), new BasicHttpBinding(BasicHttpSecurityMode.None), url);
                host.Open();
                SendResult result = new StatCollector().Ping(url);
                // ErrorStr is the assert message, so a failed ping reports the client's own error
                // text.
                Assert.IsTrue(result.IsSuccess, result.ErrorStr);
                host.Close();
            }

            // With the host closed, nothing listens at the url, so the same call must come back as
            // a failed SendResult with error code 1000 instead of throwing.
            SendResult failed = new StatCollector().Ping(url);
            Assert.IsFalse(failed.IsSuccess);
            Assert.AreEqual(1000, failed.ErrorCode);
        }

        /// <summary>
        /// The hardware info archive reaches the service with its entry AES-256 encrypted, and
        /// the password opens it to the text sent.
        /// </summary>
        [TestMethod]
        public void HardwareInfoArchiveIsEncrypted()
        {
            string url = FreeStatServiceUrl();

            using (var host = new ServiceHost(typeof(ArchiveStatService)))
            {
                host.AddServiceEndpoint(typeof(IStatService), new BasicHttpBinding(BasicHttpSecurityMode.None), url);
                host.Open();
                SendResult result = new StatCollector().SendHardwareInfo(url, "CPU 4 cores", null);
                Assert.IsTrue(result.IsSuccess);
                host.Close();
            }

            // The archive is read after the host has closed, from the bytes the stub kept in its
            // static field.
            using (var zip = Ionic.Zip.ZipFile.Read(new System.IO.MemoryStream(ArchiveStatService.Received)))
            {
                // Single throws unless the archive holds exactly one entry.
                var entry = System.Linq.Enumerable.Single(zip.Entries);
                Assert.AreEqual(Ionic.Zip.EncryptionAlgorithm.WinZipAes256, entry.Encryption);
                var text = new System.IO.MemoryStream();
                entry.ExtractWithPassword(text, "hardwareinfo");
                // The extracted bytes are decoded as UTF-16 (Encoding.Unicode), so the client must
                // have encoded the text that way for the strings to match.
                Assert.AreEqual("CPU 4 cores", System.Text.Encoding.Unicode.GetString(text.ToArray()));
            }
        }

        public class ArchiveStatService : IStatService
        {
            /// <summary>
            /// The field is static because the ServiceHost, not the test, creates the service
            /// instance, so the test can reach the captured bytes only through the type.
            /// </summary>
            public static byte[] Received;
            public int Ping(int value) => value;
            public SendResult SendHardwareInfo(byte[] data, VerInfo verInfo = null) { Received = data; return new SendResult { IsSuccess = true }; }
            public AuthRequest GetAuthRequest() => throw new NotSupportedException();
            public SendResult SendDT(Guid tokenID, DTInfo dt, byte[] data) => throw new NotSupportedException();
            public SendResult SendTD(Guid tokenID, DTInfo dt, byte[] data) => throw new NotSupportedException();
        }

        public class EchoStatService : IStatService
        {
            /// <summary>
            /// Echoes its argument back unchanged.
            /// </summary>
            public int Ping(int value) => value;
            public SendResult SendHardwareInfo(byte[] data, VerInfo verInfo = null) => throw new NotSupportedException();
            public AuthRequest GetAuthRequest() => throw new NotSupportedException();
            public SendResult SendDT(Guid tokenID, DTInfo dt, byte[] data) => throw new NotSupportedException();
            public SendResult SendTD(Guid tokenID, DTInfo dt, byte[] data) => throw new NotSupportedException();
        }
    }
}
