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
    }
}
