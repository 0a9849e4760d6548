/*
 * Loads the TST-85 .xd3 document through FileService, takes its KDTKTS object and saves it as XML
 * to a temporary file, timing the save with a stopwatch. The only check on the result is that the
 * written file is larger than 150 bytes.
 */
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Sector.Core;
using System;
using System.Diagnostics;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using Broker.Services;
using BrokerDataClasses;
using BrokerDataClasses.KDTKTS;
using BrokerDataClasses.Service;
using UnitTests;

namespace DocumentsTest.ElCopy
{
    [TestClass]
    public class BIG : BaseDbTest
    {
        [TestMethod]
        public void TST85_SaveKDTKTS_PerformanceTest_BIG()
        {
            var fn = Path.Combine(fDocPath, @"TST-85", @"HasKDT.xd3");
            AssertHelper.IsFileExist(fn);

            FileService fsv = new FileService();
            fsv.LoadFile(fn);

            KDTKTS kdtkts = fsv.GetKDTKTS() as KDTKTS;
            Assert.IsNotNull(kdtkts);

            // A GUID file name keeps repeated runs from writing over each other's output in the
            // application path.
            string tmpFn = Path.Combine(fAppPath, Guid.NewGuid().ToString() + ".tmp");
            Stopwatch sw = new Stopwatch();
            sw.Start();
            ((SaveObject)kdtkts).SaveToFile(tmpFn, FileType.Xml);

            sw.Stop();

            FileInfo fi = new FileInfo(tmpFn);
            Assert.IsTrue(fi.Length > 150);

        }
    }
}
