using System;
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
    }
}
