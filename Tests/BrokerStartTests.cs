using System;
using System.Linq;
using Broker;
using BrokerDataClasses;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using BrokerDataClasses.DocSync;
using BrokerDataClasses.Personalization.Models;
using BrokerDataClasses.Service;
using CommonLib.NewLogin.Components;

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

        [TestMethod]
        public void SettingsProfileSignInWithoutDatabaseFailsAndLeavesNoChoice()
        {
            // Remote sign-in and the import window resolve the profile separately: it must be one
            // instance. With no database the settings can't load (the sign-in warns) and nothing is offered.
            ISettingsProfileSync sync = Bootstrap.Container.Resolve<ISettingsProfileSync>();
            Assert.AreSame(sync, Bootstrap.Container.Resolve<ISettingsProfileSync>());
            System.Data.SqlClient.SqlConnection connection = Sector.Core.MSSQLUtils.Connection;
            Sector.Core.MSSQLUtils.Connection = null;
            try
            {
                Assert.IsFalse(sync.SignIn(Guid.NewGuid(), "123456789012", true, false).Result);
                Assert.IsNull(ImportUserSettingsViewModel.ForPendingChoice(sync, null).Result);
            }
            finally
            {
                Sector.Core.MSSQLUtils.Connection = connection;
            }
        }

        [TestMethod]
        public void ReopenedDocumentMovesToTheTopOfTheRecentListWhichKeepsTen()
        {
            LastDocumentsList list = new LastDocumentsList();
            Guid first = Guid.NewGuid();
            list.Put(new LastDocuments { ID = first, Name = "ДТ 1" });
            for (int i = 2; i <= LastDocumentsList.MaxCount; i++)
                list.Put(new LastDocuments { ID = Guid.NewGuid(), Name = "ДТ " + i });
            list.Put(new LastDocuments { ID = first, Name = "ДТ 1" });
            Assert.AreEqual(first, list[0].ID);
            Assert.AreEqual(LastDocumentsList.MaxCount, list.Count);
            list.Put(new LastDocuments { ID = Guid.NewGuid(), Name = "ДТ 11" });
            Assert.AreEqual(LastDocumentsList.MaxCount, list.Count);
            Assert.AreEqual("ДТ 1", list[1].Name);
            Assert.IsFalse(list.Any(d => d.Name == "ДТ 2"));
        }
    }
}
