using System;
using System.IO;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Tests
{
    /// <summary>
    /// The statement before release, the document of StatementDTWindow (the module window
    /// 025_Manager opens). The window is WPF; what runs here is the .xd3 file its "save to file" /
    /// "open from file" and the launcher's hand-over of a file use.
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

                File.WriteAllText(file, "<Root DocumentType=\"1\" Date=\"01.01.2024\" Version=\"1\" FileType=\"2\"><Num>7</Num></Root>");
                var other = new BrokerDataClasses.StatementDT.StatementDT();
                Assert.ThrowsException<Exception>(() => other.LoadFromFile(file));
                Assert.IsNull(other.Num);
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
