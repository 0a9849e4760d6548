using System.Collections.Generic;
using Broker.GTD.R2.G31Components.ViewModels;
using BrokerDataClasses;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Tests
{
    [TestClass]
    public class BrokerGTDR2Tests
    {
        [TestMethod]
        public void VisibleDocG40_QuantityDisplay_PrefersTextThenShortNameThenCode()
        {
            DocG40 doc = new DocG40();
            VisibleDocG40ViewModel row = new VisibleDocG40ViewModel(doc, 1);
            Assert.AreEqual(string.Empty, row.SupplementaryGoodsQuantityDisplay);

            doc.SupplementaryGoodsQuantity.QuantityGoods = 3m;
            Assert.AreEqual("3", row.SupplementaryGoodsQuantityDisplay);

            doc.SupplementaryGoodsQuantity.Unit.Code = "796";
            Assert.AreEqual("3 796", row.SupplementaryGoodsQuantityDisplay);

            doc.SupplementaryGoodsQuantity.Unit.ShortName = "шт";
            Assert.AreEqual("3 шт", row.SupplementaryGoodsQuantityDisplay);

            doc.SupplementaryGoodsQuantity.StringValue = "три штуки";
            Assert.AreEqual("три штуки", row.SupplementaryGoodsQuantityDisplay);
        }
    }
}
