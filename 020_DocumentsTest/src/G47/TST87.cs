/*
 * Checks how the g47 month count behaves on a declaration and on its KDT. Changing a quantity
 * keeps the count, and setting the count by hand changes the line amounts. The declaration part
 * compares against the expected file. The KDT part loads through FileService, links the KDT to the
 * loaded declaration and asserts fixed amounts.
 */
using System.IO;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using BrokerDataClasses;
using Broker;
using Broker.Services;
using UnitTests;

namespace DocumentsTest.G47
{
    [TestClass]
    [DeploymentItem(@"TestDocuments\TST-87", @"TestDocuments\TST-87")]
    public class TST87 : BaseDbTest
    {
        [TestMethod, Ignore]
        public void TST87_ChangeNumberMonths()
        {
            var path = Path.Combine(fDocPath, @"TST-87", @"in.xd3");
            var newPath = Path.Combine(fDocPath, @"TST-87", @"out.xd3");
            var kdtPath = Path.Combine(fDocPath, @"TST-87", @"KDT.xd3");

            Assert.IsTrue(File.Exists(path));
            Assert.IsTrue(File.Exists(newPath));

            var gtd = new GTD();
            gtd.LoadFromFile(path);

            var gtdNew = new GTD();
            gtdNew.LoadFromFile(newPath);


            //1. ПД
            gtd.Goodys[0].g42.Count = 2000;
            // Setting Count to 2000 must leave the month count at its loaded value of 2.
            Assert.IsTrue(gtd.Goodys[0].g47.NumberMonths == 2, "Графа 47 число кал-ных месяцев изменилось");
            gtd.Goodys[0].g47.NumberMonths = 5;
            Assert.IsTrue(gtd.Goodys[0].g47.NumberMonths == 5, "Графа 47 число кал-ных месяцев не установилось 5");
            // The comparison runs after the manual change to 5 months.
            GTDComparer.CompareG47Items(gtdNew, gtd);

            //2. КДТ
            var kdt = new FileService();
            kdt.LoadFile(kdtPath);
            BrokerDataClasses.KDTKTS.KDTKTS kdts = null;
            Assert.IsTrue(kdt.HasKDT);
            // A file that is not a KDTKTS makes the test return early, skipping every KDT
            // assertion.
            if (kdt.IsKDTKTS)
            {
                kdts = kdt.GetKDTKTS();
                // Linking to gtd happens before any KDT value is changed.
                kdt.SetReferencesKDTKTS(kdts, gtd);
            }
            else
                return;
            ((GTD)kdts).Goodys[0].g42.Count = 3000;
            Assert.IsTrue(((GTD)kdts).Goodys[0].g47.NumberMonths == 5, "КДТ Графа 47 число кал-ных месяцев изменилось");
            Assert.IsTrue(((GTD)kdts).Goodys[0].g47.List[2].PaymentAmount == 12899, "КДТ Графа 47 2010 вторая строка сумма не совпадает");
            Assert.IsTrue(((GTD)kdts).Goodys[0].g47.List[4].PaymentAmount == 12855, "КДТ Графа 47 5060 вторая строка сумма не совпадает");

            ((GTD)kdts).Goodys[0].g47.NumberMonths = 10;
            Assert.IsTrue(((GTD)kdts).Goodys[0].g47.NumberMonths == 10, "КДТ Графа 47 число кал-ных месяцев не установилось 10");
            Assert.IsTrue(((GTD)kdts).Goodys[0].g47.List[2].PaymentAmount == 25799, "КДТ Графа 47 2010 вторая строка сумма не совпадает");
            Assert.IsTrue(((GTD)kdts).Goodys[0].g47.List[4].PaymentAmount == 25710, "КДТ Графа 47 5060 вторая строка сумма не совпадает");


            ((GTD)kdts).Goodys[1].g38 = 20;
            Assert.IsTrue(((GTD)kdts).Goodys[1].g47.NumberMonths == 10, "КДТ Графа 47 число кал-ных месяцев изменилось");
            Assert.IsTrue(((GTD)kdts).Goodys[1].g47.List[2].PaymentAmount == 655, "КДТ Графа 47 2010 вторая строка сумма не совпадает");
            Assert.IsTrue(((GTD)kdts).Goodys[1].g47.List[3].PaymentAmount == 1579, "КДТ Графа 47 2010 вторая строка сумма не совпадает");
            Assert.IsTrue(((GTD)kdts).Goodys[1].g47.List[5].PaymentAmount == 1796, "КДТ Графа 47 5060 вторая строка сумма не совпадает");
        }
    }
}
