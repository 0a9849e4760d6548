/*
 * Loads the sample S138090000992.xd3 document with FileService and takes its KDTKTS data. It then
 * links that data, through SetReferencesKDTKTS, to a GTD loaded from the same XML document and
 * writes an electronic copy to a new file in the application path. The test passes as long as
 * nothing throws; the output file is not inspected.
 */
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Sector.Core;
using System;
using System.IO;
using BrokerDataClasses;
using BrokerDataClasses.KDTKTS;
using Broker.Services;
using UnitTests;

namespace DocumentsTest.ElCopy
{
    [TestClass]
    [DeploymentItem(@"TestDocuments\ElCopy\kdt", @"TestDocuments\ElCopy\kdt")]
    public class KDTKTS_ELCopyTest : UnitTests.BaseDbTest
    {
        /// <summary>
        /// Создание кдт
        /// </summary>
        [TestMethod]
        public void KDTKTS_CreateElcopyTest()
        {
            string fileName = Path.Combine(BaseTest.fDocPath, @"ElCopy", "kdt", "S138090000992.xd3");
            Assert.IsTrue(System.IO.File.Exists(fileName));

            FileService fs = new FileService();
            fs.LoadFile(fileName);

            Assert.IsTrue(fs.HasKDT);

            KDTKTS kdtkts = fs.GetKDTKTS();

            // Для того чтобы сделать полные кдт и кдткдс
            // загрузим Gtd
            GTD gtd = new GTD();
            gtd.LoadFromXmlDocument(fs.doc);

            fs.SetReferencesKDTKTS(kdtkts, gtd);

            // A millisecond timestamp in the file name keeps repeated runs from writing over
            // earlier output.
            string newFileName = Path.Combine(BaseTest.fAppPath, "ELDOCTEST_KDT_KTS" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + ".xml");
            ElCopyHelper.CreateElCopyKDTKTS(kdtkts, newFileName);
        }
    }
}
