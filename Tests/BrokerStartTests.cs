using System;
using Broker;
using BrokerDataClasses;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Tests
{
    [TestClass]
    public class BrokerStartTests
    {
        /// <summary>
        /// The trash fills rows with the kinds GTD, TD, KTS, KDT, MDP...; their captions are chosen by the
        /// trash's own names for those kinds (DT, DT1, DTSC, DTSD).
        /// </summary>
        [TestMethod]
        public void TrashCaptionFollowsDocumentKind()
        {
            var doc = new TrashDocument
            {
                NumID = "N1", Num = "A-1", Direction = "ИМ", Proc = "40", GTDDate = new DateTime(2024, 3, 5),
                CreateDate = new DateTime(2024, 1, 2), TIRID = "T7", TIRSeries = "XZ"
            };

            doc.DocType = DocumentType.GTD;
            Assert.AreEqual("Номер: N1 Дата (гр. 54): 05.03.2024 Режим: ИМ 40 №(гр. А): A-1", doc.Name);
            doc.DocType = DocumentType.KTS;
            StringAssert.StartsWith(doc.Name, "КТС к ДТ Номер: N1");
            doc.DocType = DocumentType.KDT;
            StringAssert.StartsWith(doc.Name, "КДТ к ДТ Номер: N1");
            doc.DocType = DocumentType.MDP;
            Assert.AreEqual("МДП Номер: N1 Дата: 02.01.2024 № книжки МДП: T7 Серия МДП: XZ", doc.Name);
            doc.DocType = DocumentType.Act;
            Assert.AreEqual("", doc.Name);
        }
    }
}
