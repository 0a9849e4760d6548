/*
 * Checks that the string values of declaration fields survive being stored. One test saves a
 * loaded file, reloads it by ID and compares gA, g2, g8 and the first goods item's g31. Another
 * reads the raw XMLProperties column and extracts each field's StringValue with XPath. The third
 * saves a dated record and reads g2 back through the InsuranceCalendar report, comparing it
 * against the value taken from the in-memory GTD.
 */
using BrokerDataClasses;
using BrokerDataClasses.Reports;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Sector.Core;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Xml.Linq;
using System.Xml.XPath;
using UnitTests;

namespace DocumentsTest.Print
{
    [TestClass]
    [DeploymentItem(@"TestDocuments\TST-84", @"TestDocuments\TST-84")]
    public class TST84 : BaseDbTest
    {
        [TestMethod]
        public void TST84_RecalcStringvalueAfterDeserialize()
        {
            string fileName = Path.Combine(fDocPath, "TST-84", @"S153370000740.xd3");
            AssertHelper.IsFileExist(fileName);

            GTD gtd = new GTD();
            gtd.LoadFromFile(fileName);

            // Each test in this class that stores a GTD calls BuildXmlProperties before Save.
            gtd.BuildXmlProperties();
            gtd.Save();

            string originGA = gtd.gA.StringValue;
            string originG2 = gtd.g2.StringValue;
            string originG8 = gtd.g8.StringValue;
            // Only the first goods item is checked, so the file must contain at least one;
            // Goodys[0] throws otherwise.
            string originG31 = gtd.Goodys[0].g31.StringValue;

            Guid gtdID = gtd.ID;

            //сериализация\десериализация
            GTD loadedGTD = new GTD { ID = gtdID };
            loadedGTD.Load();

            Assert.AreEqual(originGA, loadedGTD.gA.StringValue);
            Assert.AreEqual(originG2, loadedGTD.g2.StringValue);
            Assert.AreEqual(originG8, loadedGTD.g8.StringValue);
            Assert.AreEqual(originG31, loadedGTD.Goodys[0].g31.StringValue);
        }

        [TestMethod]
        public void TST84_SavePrintStringTest()
        {
            // Every GTD owned by the current user is removed first, so records from earlier runs
            // do not stay in the table this test writes to.
            string sql = "delete from GTD where [UserID] = @UserID";
            MSSQLUtils.ExecuteNonQuery(sql, new Dictionary<string, object> { { "@UserID", AppData.UserID } });

            string fileName = Path.Combine(fDocPath, "TST-84", @"S153370000740.xd3");
            AssertHelper.IsFileExist(fileName);

            GTD gtd = new GTD();
            gtd.LoadFromFile(fileName);
            gtd.Comment = "This is test delcaration!";

            string originG2 = gtd.g2.StringValue;
            string originG8 = gtd.g8.StringValue;
            string originG9 = gtd.g9.StringValue;
            string originG14 = gtd.g14.StringValue;
            string originG20 = gtd.g20.StringValue;
            string originG21 = gtd.g21.StringValue;
            string originGA = gtd.gA.StringValue;

            gtd.BuildXmlProperties();
            gtd.Save();

            //Сохранилась ли строка?
            Guid id = gtd.ID;

            SqlCommand command = AppData.Connection.CreateCommand();
            // XMLProperties holds sibling elements with no single root, as the sample below shows;
            // wrapping them in <Root> gives XDocument.Load one document to parse.
            command.CommandText = "select '<Root>'+cast([XMLProperties] as nvarchar(max))+'</Root>' from GTD where ID=@ID";
            command.Parameters.AddWithValue("@ID", id);

            // WriteCmdResult writes into a stream, so the query result is staged in a temp file
            // that is deleted once it has been parsed.
            string file = Path.GetTempFileName();

            FileStream fileStream = new FileStream(file, FileMode.Create);
            MSSQLUtils.WriteCmdResult(command, fileStream);
            fileStream.Close();

            AssertHelper.IsFileExist(file);

            XDocument doc = XDocument.Load(file);
            if (File.Exists(file))
                File.Delete(file);

            XElement gtdElement = doc.Root;

            /*
            <Root>
              <g2>
                <BaseType>BrokerDataClasses.RegDocCode, BrokerDataClasses, Version=39.18.6.10, Culture=neutral, PublicKeyToken=null</BaseType>
                <Type>string</Type>
                <StringValue>153370/000740</StringValue>
              </g2>
             */

            string currentG2 = GetVal(gtdElement, "./*[local-name()='g2']/*[local-name()='StringValue']");
            string currentG8 = GetVal(gtdElement, "./*[local-name()='g8']/*[local-name()='StringValue']");
            string currentG9 = GetVal(gtdElement, "./*[local-name()='g9']/*[local-name()='StringValue']");
            string currentG14 = GetVal(gtdElement, "./*[local-name()='g14']/*[local-name()='StringValue']");
            string currentG20 = GetVal(gtdElement, "./*[local-name()='g20']/*[local-name()='StringValue']");
            string currentG21 = GetVal(gtdElement, "./*[local-name()='g21']/*[local-name()='StringValue']");
            string currentGA = GetVal(gtdElement, "./*[local-name()='gA']/*[local-name()='StringValue']");

            AssertHelper.AreEqual(originG2, currentG2, "g2");
            AssertHelper.AreEqual(originG8, currentG8, "g8");
            AssertHelper.AreEqual(originG9, currentG9, "g9");
            AssertHelper.AreEqual(originG14, currentG14, "g14");
            AssertHelper.AreEqual(originG20, currentG20, "g20");
            AssertHelper.AreEqual(originG21, currentG21, "g21");
            AssertHelper.AreEqual(originGA, currentGA, "gA");
        }

        /// <summary>
        /// Runs an XPath query relative to the given element and returns the first match's text, or
        /// an empty string when nothing matches. A missing field therefore compares equal to an
        /// empty original. The local-name() tests in the queries match elements regardless of
        /// namespace.
        /// </summary>
        string GetVal(XElement gtd, string req)
        {
            var element = gtd.XPathSelectElement(req);
            if (element == null)
                return "";

            return element.Value;
        }

        [TestMethod]
        public void TST84_TestG2()
        {
            string sql = "delete from GTD where [UserID] = @UserID";
            MSSQLUtils.ExecuteNonQuery(sql, new Dictionary<string, object> { { "@UserID", AppData.UserID } });

            string fileName = Path.Combine(fDocPath, "TST-84", @"S153370000740.xd3");
            AssertHelper.IsFileExist(fileName);

            GTD gtd = new GTD();
            gtd.LoadFromFile(fileName);

            //today
            DateTime today = DateTime.Now;

            // Status, owner and the two dates are overwritten with current values before saving;
            // the report below is queried over the last day for this user.
            gtd.Status = 2;
            gtd.UserID = AppData.UserID;
            gtd.g50_g54.ExecutionDate = today;

            gtd.gA.Date = today;
            gtd.Comment = "This is test delcaration!";

            gtd.BuildXmlProperties();
            // g2 is captured after BuildXmlProperties and before Save, and is the value the report
            // rows must show.
            string origing2 = gtd.g2.StringValue;

            gtd.Save();

            Assert.AreNotEqual(Guid.Empty, gtd.ID);

            //Journal
            ReportList reportList = new ReportList();
            reportList.Load();
            ReportInfo reportInfo = reportList.GetReport(ReportID.InsuranceCalendar);

            // The window runs from 24 hours before the captured time up to that time; a capture at
            // 10:00 gives 10:00 yesterday to 10:00 today.
            DateTime fromDate = today.AddDays(-1);
            DateTime toDate = today;
            // The user filter is passed as the GUID wrapped in single quotes, not as a bare value.
            string user = $"'{AppData.UserID.ToString()}'";

            var entries = reportInfo.Select(fromDate, toDate, user);

            // The test expects exactly seven report rows, with both the first and the second row
            // carrying the saved g2 value.
            Assert.AreEqual(7, entries.Rows.Count);
            string g2 = entries.Rows[0]["g2"].ToString();
            string g2Second = entries.Rows[1]["g2"].ToString();

            AssertHelper.AreEqual(origing2, g2);
            AssertHelper.AreEqual(origing2, g2Second);
        }
    }
}
