using System;
using System.Linq;
using BrokerDataClasses;
using BrokerDataClasses.Service;
using CommonLib.NewLogin.Components;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Tests
{
    [TestClass]
    public class BrokerR3Tests
    {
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
