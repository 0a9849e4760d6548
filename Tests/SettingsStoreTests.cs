using BrokerDataClasses;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Tests
{
    [TestClass]
    public class SettingsStoreTests
    {
        [TestMethod]
        public void SavedSettingComesBackWhenTheProfileIsApplied()
        {
            // Save writes the rows of Snapshot and Load applies the rows it reads; the SQL between
            // them needs SQL Server, so the rows go straight from one to the other here.
            AppData.Properties.TDProperty.MPP_stationDef = "Достык";
            AppData.Properties.G47.IsCalcFromG40 = true;
            DbProperty[] saved = PropertiesData.Snapshot();
            AppData.Properties.TDProperty.MPP_stationDef = "Хоргос";
            AppData.Properties.G47.IsCalcFromG40 = false;
            PropertiesData.ApplyProperties(saved, false);
            Assert.AreEqual("Достык", AppData.Properties.TDProperty.MPP_stationDef);
            Assert.IsTrue(AppData.Properties.G47.IsCalcFromG40);
            AppData.Properties.G47.IsCalcFromG40 = false;
        }
    }
}
