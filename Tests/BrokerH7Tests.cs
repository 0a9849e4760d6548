using System;
using System.IO;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Tests
{
    /// <summary>
    /// The documents of the two module windows 025_Manager opens besides Broker's own: the statement
    /// before release (StatementDTWindow) and the express-cargo declaration (Broker.ExpresDT.MainWindow).
    /// Their windows are WPF; what runs here is the .xd3 file their "save to file" / "open from file"
    /// and the launcher's hand-over of a file use.
    /// </summary>
    [TestClass]
    public class BrokerH7Tests
    {
        [TestMethod]
        public void StatementFileKeepsItsPartsAndRefusesOtherDocuments()
        {
            var statement = new BrokerDataClasses.StatementDT.StatementDT { Num = "12", Proc = "ИМ", Comment = "первое" };
            statement.Goodys.Add(new BrokerDataClasses.StatementDT.StatementDTGoody());
            string file = Path.GetTempFileName();
            try
            {
                statement.SaveToFile(file);
                var loaded = new BrokerDataClasses.StatementDT.StatementDT();
                loaded.LoadFromFile(file);
                Assert.AreEqual("Заявление № 12", loaded.HeaderName);
                Assert.AreEqual("ИМ", loaded.Proc);
                Assert.AreEqual("первое", loaded.Comment);
                Assert.AreEqual(1, loaded.Goodys.Count);
                Assert.AreSame(loaded, loaded.DeclInfo.MainObject);
                Assert.IsTrue(loaded.isNeedSave());

                var express = new BrokerDataClasses.ExpresDT.ExpresDT();
                express.ShipmentInfo.Add(new BrokerDataClasses.ExpresDT.ShipmentInfo { IndNakladnaya = "AWB1" });
                Assert.ThrowsException<Exception>(() => express.LoadFromFile(file));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [TestMethod]
        public void ExpressDeclarationFileBecomesANewDocument()
        {
            var express = new BrokerDataClasses.ExpresDT.ExpresDT { ID = Guid.NewGuid(), NumID = "7", DocTypeID = 1000, Comment = "шаблон" };
            express.ShipmentInfo.Add(new BrokerDataClasses.ExpresDT.ShipmentInfo { IndNakladnaya = "AWB1" });
            express.ShipmentInfo[0].Goods.Add(new BrokerDataClasses.ExpresDT.ExpresDTGoods());
            string file = Path.GetTempFileName();
            try
            {
                express.SaveToFile(file);
                var loaded = new BrokerDataClasses.ExpresDT.ExpresDT();
                loaded.LoadFromFile(file);
                Assert.AreEqual("Шаблон № 7", loaded.HeaderName);
                Assert.AreEqual("AWB1", loaded.ShipmentInfo[0].IndNakladnaya);
                Assert.AreEqual(1, loaded.GoodsQuantity);
                Assert.AreSame(loaded, loaded.ShipmentInfo[0].Goods[0].MainObject);

                // A template or a handed-over file opens as a new declaration of the signed-in user.
                loaded.MakeNew();
                Assert.AreEqual(Guid.Empty, loaded.ID);
                Assert.AreEqual("ДТЭГ (новая)", loaded.HeaderName);
                Assert.AreEqual("шаблон", loaded.Comment);
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
