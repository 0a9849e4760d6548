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
        [TestMethod]
        public void PingReachesStatService()
        {
            // Port 0 lets the system pick a free loopback port; the probe is stopped so the
            // service host can bind that same port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string url = "http://127.0.0.1:" + port + "/StatService.svc";

            using (var host = new ServiceHost(typeof(EchoStatService)))
            {
                host.AddServiceEndpoint(typeof(IStatService), new BasicHttpBinding(BasicHttpSecurityMode.None), url);
                host.Open();
                SendResult result = new StatCollector().Ping(url);
                Assert.IsTrue(result.IsSuccess, result.ErrorStr);
                host.Close();
            }

            // After the host is closed nothing listens at url, so the ping must fail, and the test
            // expects error code 1000 for that.
            SendResult failed = new StatCollector().Ping(url);
            Assert.IsFalse(failed.IsSuccess);
            Assert.AreEqual(1000, failed.ErrorCode);
        }

        /// <summary>
        /// Only Ping is served; the other members throw NotSupportedException, so this host covers
        /// Ping alone.
        /// </summary>
        public class EchoStatService : IStatService
        {
            public int Ping(int value) => value;
            public SendResult SendHardwareInfo(byte[] data, VerInfo verInfo = null) => throw new NotSupportedException();
            public AuthRequest GetAuthRequest() => throw new NotSupportedException();
            public SendResult SendDT(Guid tokenID, DTInfo dt, byte[] data) => throw new NotSupportedException();
            public SendResult SendTD(Guid tokenID, DTInfo dt, byte[] data) => throw new NotSupportedException();
        }
    }
}
