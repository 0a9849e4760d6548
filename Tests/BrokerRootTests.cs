using System;
using System.Collections.Generic;
using Broker;
using BrokerDataClasses;
using BrokerDataClasses.Spr;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Tests
{
    [TestClass]
    public class BrokerRootTests
    {
        /// <summary>
        /// A check result row names its level, shows goods number 0 as empty, words the group
        /// count by the Russian rule and offers navigation only when it has a box.
        /// </summary>
        [TestMethod]
        public void FLKItemShowsLevelGoodsNumberAndGroup()
        {
            var item = new FLKItem { ImportanceLevel = ImportanceLevel.Level3, GoodsNumber = 0, Box = Box.None, GroupItemsCount = 22 };
            Assert.AreEqual("Критические ошибки:", item.ImportanceName);
            Assert.AreEqual("Критическая ошибка", item.LocalImportanceName);
            Assert.AreEqual("", item.GoodsNumberStr);
            Assert.AreEqual("22 схожие позиции", item.GroupDescription);
            Assert.IsFalse(item.AllowVisit);

            item.ImportanceLevel = ImportanceLevel.Warning;
            item.GoodsNumber = 3;
            item.Box = Box.Box44;
            item.GroupItemsCount = 11;
            Assert.AreEqual("Предупреждения:", item.ImportanceName);
            Assert.AreEqual("3", item.GoodsNumberStr);
            Assert.AreEqual("11 схожих позиций", item.GroupDescription);
            Assert.IsTrue(item.AllowVisit);
            Assert.AreEqual("Обратите внимание", new FLKItem { ImportanceLevel = ImportanceLevel.Level1 }.LocalImportanceName);
        }

        /// <summary>
        /// The goods-info input keeps CountryID and CountryName in step with the chosen country,
        /// and setting the same record again raises nothing.
        /// </summary>
        [TestMethod]
        public void InputDataCountryFollowsRecord()
        {
            var data = new InputData();
            var changed = new List<string>();
            data.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            var country = new sprCountryRec { ID = Guid.NewGuid(), Name = "Казахстан" };

            data.Country = country;
            Assert.AreEqual(country.ID, data.CountryID);
            Assert.AreEqual("Казахстан", data.CountryName);
            CollectionAssert.AreEqual(new[] { "CountryID", "CountryName", "Country" }, changed);

            changed.Clear();
            data.Country = country;
            Assert.AreEqual(0, changed.Count);

            data.Country = null;
            Assert.IsNull(data.CountryID);
            Assert.AreEqual("", data.CountryName);
        }
    }
}
