using System;
using System.Collections.Generic;
using System.Linq;
using BrokerDataClasses;
using BrokerDataClasses.DocSync;
using BrokerDataClasses.Personalization.Models;
using BrokerDataClasses.Reports;
using BrokerDataClasses.Service;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Tests
{
    [TestClass]
    public class BrokerH4Tests
    {
        /// <summary>
        /// Moving a declaration to "my" declarations warns when box 54's filler is not the Portal user:
        /// the words of the name compare in any order, case-insensitively, е and ё alike.
        /// </summary>
        [TestMethod]
        public void FillerMatchesPortalUserByNameWords()
        {
            var saved = AppData.RemoteUser;
            try
            {
                AppData.RemoteUser = null;
                Assert.IsTrue(GTDService.IsFillerMatchCurrentRemoteUser("Петр", "Иванов", null));
                AppData.RemoteUser = new RemoteUserModel { DisplayName = "Иванов Пётр Сергеевич" };
                Assert.IsTrue(GTDService.IsFillerMatchCurrentRemoteUser("петр", "ИВАНОВ", "Сергеевич"));
                Assert.IsFalse(GTDService.IsFillerMatchCurrentRemoteUser("Петр", "Иванов", "Павлович"));
                Assert.IsFalse(GTDService.IsFillerMatchCurrentRemoteUser("Петр", "Иванов", null));
            }
            finally
            {
                AppData.RemoteUser = saved;
            }
        }

        /// <summary>
        /// The declarants report sums per box-54 filler; declarations without one are left out and listed.
        /// </summary>
        [TestMethod]
        public void DeclarantsReportGroupsByFillerAndListsSkipped()
        {
            Guid a = Guid.NewGuid(), b = Guid.NewGuid(), skipped = Guid.NewGuid();
            var report = new DeclarantsReport();
            var table = report.Build(new List<(Guid, string, int, decimal)>
            {
                (a, "Иванов П", 2, 100m), (b, "иванов п", 3, 50.5m), (skipped, "", 1, 10m), (Guid.NewGuid(), "Абаев К", 1, 1m)
            });

            Assert.AreEqual(2, table.Rows.Count);
            Assert.AreEqual("Абаев К", table.Rows[0]["Declarant"]);
            Assert.AreEqual(2, table.Rows[1]["DTCount"]);
            Assert.AreEqual(5, table.Rows[1]["GoodsCount"]);
            Assert.AreEqual(150.5m, table.Rows[1]["CustomsCost"]);
            CollectionAssert.AreEqual(new[] { skipped }, report.SkippedDocuments.DocumentIds);
        }

        /// <summary>
        /// The users chosen for a report reach the selection as quoted IDs; all users chosen means no filter.
        /// </summary>
        [TestMethod]
        public void ReportUserSelectionReachesTheQuery()
        {
            Guid u1 = Guid.NewGuid(), u2 = Guid.NewGuid();
            var users = new ReportUserList();
            users.Add(new ReportUser { ID = u1, Name = "A", Checked = true });
            users.Add(new ReportUser { ID = u2, Name = "B", Checked = true });
            Assert.AreEqual("", users.GetUserString());
            Assert.AreEqual("Все пользователи", users.StringValue);

            users[0].Checked = false;
            var copy = new ReportUserList();
            copy.Assign(users);
            CollectionAssert.AreEqual(new[] { u2 }, ReportInfo.ParseUsers(copy.GetUserString()));
            Assert.AreEqual("B", copy.StringValue);
        }

        /// <summary>
        /// A row of "my" declarations is to be loaded from the cloud when only the cloud has it, or the cloud is
        /// newer and reachable.
        /// </summary>
        [TestMethod]
        public void MyDeclarationStateFollowsCloudVersions()
        {
            var header = new GTDSyncHeader { ExistsLocally = true, DocumentCloudVersion = 1, SyncDocumentCloudVersion = 2 };
            Assert.AreEqual(DocState.Load, header.ToDocState(false));
            Assert.AreEqual(DocState.Mine, header.ToDocState(true));
            header.SyncDocumentCloudVersion = 1;
            Assert.AreEqual(DocState.Mine, header.ToDocState(false));
            header.IsCloudOnly = true;
            Assert.AreEqual(DocState.Load, header.ToDocState(true));
        }
    }
}
