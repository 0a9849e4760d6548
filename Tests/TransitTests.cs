using System;
using System.IO;
using BrokerDataClasses.Transit;
using Sector.Core;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Tests
{
    /// <summary>
    /// 022_Transit: its own files are WPF windows and SQL Server lists, so what runs here is the
    /// transit declaration document they rest on: the .xt3 file (the same XML the GTD row keeps in
    /// XmlProperties) that "save to file" writes and the document tests load.
    /// </summary>
    [TestClass]
    public class TransitTests
    {
        [TestMethod]
        public void Xt3FileKeepsDeclarationBoxesAndGoods()
        {
            TD td = new TD((SaveObject)null);
            td.ID = Guid.NewGuid();
            td.NumID = "7";
            td.Resolution = 2;
            td.MovementFeature = "МДП";
            td.g15.Code = "CN";
            td.g22.Currency.Code = "USD";
            td.g22.Count = 1250.5m;
            td.PBBorderCustoms.Code = "10702030";
            td.TimeExpectedArrival = new DateTime(2026, 3, 5, 14, 30, 0);
            td.Goodys.Add(new TDGoody { GoodyNum = 1, g33_1 = "8471300000" });
            td.Goodys.Add(new TDGoody { GoodyNum = 2 });

            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xt3");
            try
            {
                td.SaveToFile(file, FileType.TTD);
                Assert.IsTrue(File.ReadAllText(file).StartsWith("<Root DocumentType=\"5\""));

                TD loaded = new TD((SaveObject)null);
                loaded.LoadFromFile(file);
                Assert.AreEqual(td.ID, loaded.ID);
                Assert.AreEqual("7", loaded.NumID);
                Assert.AreEqual(2, loaded.Resolution);
                Assert.IsTrue(loaded.IsMDP());
                Assert.AreEqual("CN", loaded.g15.Code);
                Assert.AreEqual("USD", loaded.g22.Currency.Code);
                Assert.AreEqual(1250.5m, loaded.g22.Count);
                Assert.AreEqual("10702030", loaded.PBBorderCustoms.Code);
                Assert.AreEqual(td.TimeExpectedArrival, loaded.TimeExpectedArrival);
                Assert.AreEqual(2, loaded.Goodys.Count);
                // Box 3: the main sheet holds the first item, each added sheet three more.
                Assert.AreEqual(2, loaded.DocumentCount);
                for (int i = 0; i < 3; i++)
                    loaded.Goodys.Add(new TDGoody());
                Assert.AreEqual(3, loaded.DocumentCount);
                Assert.AreEqual("8471300000", loaded.Goodys[0].g33_1);
                Assert.AreSame(loaded, loaded.Goodys[1].MainObject);

                // A file of another document kind is refused.
                File.WriteAllText(file, "<Root DocumentType=\"3\"></Root>");
                Assert.ThrowsException<Exception>(() => new TD((SaveObject)null).LoadFromFile(file));
            }
            finally
            {
                File.Delete(file);
            }
        }
    

        /// <summary>
        /// Transit started on its own opens the connection (MSSQLUtils.Connect) from the default.udl
        /// beside the program before its login: the connection string of the file is the one it
        /// opens (no SQL Server here, so the open fails on it).
        /// </summary>
        [TestMethod]
        public void StartConnectsFromDefaultUdl()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            string udl = Path.Combine(dir, "default.udl");
            try
            {
                File.WriteAllText(udl, "[oledb]\r\n; Everything after this line is an OLE DB initstring\r\n" +
                    "Provider=SQLOLEDB.1;Data Source=127.0.0.1,1;Initial Catalog=Enterprise;User ID=u;Password=p\r\n",
                    System.Text.Encoding.Unicode);
                Assert.ThrowsException<System.Data.SqlClient.SqlException>(() => MSSQLUtils.Connect(udl));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
