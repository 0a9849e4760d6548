using System;
using Broker;
using Broker.Common;
using BrokerDataClasses;
using BrokerDataClasses.Transit;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Tests
{
    [TestClass]
    public class BrokerH6Tests
    {
        private static GTD DeclarationWithTwoGoods()
        {
            var gtd = new GTD();
            gtd.Goodys.Clear();
            for (int i = 1; i <= 2; i++)
            {
                var goody = new GTDGoody(gtd) { GoodyNum = i, g33 = "840000000" + i, g35 = 10 * i };
                goody.g44.List.Add(new G44_Data { DocumentCode = "04021", DocumentNum = "INV-1", DocumentDate = new DateTime(2025, 1, 2) });
                goody.g44.List.Add(new G44_Data { DocumentCode = "01011", DocumentNum = "C-" + i, DocumentDate = new DateTime(2024, 5, 6) });
                gtd.Goodys.Add(goody);
            }
            return gtd;
        }

        /// <summary>
        /// The inventory lists each box-44 document once with the goods it belongs to; the mask keeps the codes it begins.
        /// </summary>
        [TestMethod]
        public void NotificationListsEachDocumentOnceAndFollowsTheMask()
        {
            GTD gtd = DeclarationWithTwoGoods();

            var rows = PrintNotification.GetRows(gtd, "");
            Assert.AreEqual(3, rows.Count);
            CollectionAssert.AreEqual(new[] { "1", "04021", null, "INV-1", "02.01.2025", "1, 2" }, rows[0]);

            rows = PrintNotification.GetRows(gtd, "0101; 09");
            Assert.AreEqual(2, rows.Count);
            Assert.AreEqual("C-2", rows[1][3]);
            Assert.AreEqual("2", rows[1][5]);
        }

        /// <summary>
        /// A transit declaration from the DT: a launcher holding a filled one makes the user choose (2);
        /// adding to it keeps its goods and numbers the DT's after them.
        /// </summary>
        [TestMethod]
        public void TransitFromDTAsksWhenOneIsOpenAndAddsTheGoods()
        {
            var td = new TD();
            td.Goodys.Add(new TDGoody(td) { GoodyNum = 1 });
            Action<OpenTransitEventArgs> launcher = e =>
            {
                e.Status = OpenStatus.Success;
                e.Transit = td;
            };
            DocumentDispatcher.OpenTransit += launcher;
            try
            {
                GTD gtd = DeclarationWithTwoGoods();
                Assert.AreEqual(2, DocumentDispatcher.CreateTransitFromDT(gtd));
                Assert.AreEqual(1, td.Goodys.Count);

                Assert.AreEqual(1, DocumentDispatcher.CreateTransitFromDT(gtd, false, 10));
                Assert.AreEqual(3, td.Goodys.Count);
                Assert.AreEqual(3, td.Goodys[2].GoodyNum);
                Assert.AreEqual("8400000002", td.Goodys[2].g33_1);
                Assert.AreEqual(20m, td.Goodys[2].g35);
            }
            finally
            {
                DocumentDispatcher.OpenTransit -= launcher;
            }
        }
    }
}
