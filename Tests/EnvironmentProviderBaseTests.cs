using System.IO;
using System.Text;
using EnvironmentProvider.Base;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Tests
{
    [TestClass]
    public class EnvironmentProviderBaseTests
    {
        [TestMethod]
        public void UdlGivesSqlClientStringAndDatabase()
        {
            string udl = Path.GetTempFileName();
            File.WriteAllText(udl, "[oledb]\r\n; Everything after this line is an OLE DB initstring\r\n" +
                "Provider=SQLOLEDB.1;Integrated Security=SSPI;Initial Catalog=Broker;Data Source=srv\\SQL", Encoding.Unicode);
            Assert.AreEqual("server=srv\\SQL;database=Broker;integrated security=SSPI;", Udl.GetConnectionString(udl));
            Assert.AreEqual("Broker", Udl.DbName);
            Assert.AreEqual("server=srv\\SQL;integrated security=SSPI;", Udl.ServerConnectionString);
        }
    }
}
