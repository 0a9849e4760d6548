/*
 * Checks that for a goods item of kind Avto, Count1.QuantityGoods carries the sum of the
 * EngineVolume values of its goods group items, with unit code 111. The sum must follow both edits
 * of a volume and removal of an item. A goods item of kind None must keep the quantity set by
 * hand. The helpers build a new Resolution 1 declaration for each test and add car items to its
 * first goods item.
 */
using BrokerDataClasses;
using static BrokerDataClasses.AppData;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Sector.Core;
using UnitTests;

namespace DocumentsTest.G31
{
    [TestClass]
    public class EngineVolumeSumTests : BaseDbTest
    {
        private const string CubicCentimeterUnitCode = "111";

        [TestMethod]
        public void Count1_ShouldRepeatEngineVolumeSum_WhenVolumeChangedInG31_1()
        {
            var goody = CreateAutoGoody();
            var auto = AddAuto(goody, "3500");

            Assert.AreEqual(3500m, goody.g31.Count1.QuantityGoods,
                "Объем не перенесен в гр. 31 при вводе авто.");
            Assert.AreEqual(CubicCentimeterUnitCode, goody.g31.Count1.Unit.Code,
                "Ожидалась единица измерения см3.");

            // Changing the volume of an item already in the list must update the sum, so 3500
            // becomes 1500.
            auto.EngineVolume = "1500";

            Assert.AreEqual(1500m, goody.g31.Count1.QuantityGoods,
                "В гр. 31 остался старый объем.");
        }

        [TestMethod]
        public void Count1_ShouldRepeatEngineVolumeSum_ForSeveralAutos()
        {
            var goody = CreateAutoGoody();
            AddAuto(goody, "1600");
            AddAuto(goody, "2400");

            Assert.AreEqual(4000m, goody.g31.Count1.QuantityGoods,
                "Объемы нескольких авто не просуммированы.");

            // Removing the second item must leave 1600 out of the former 1600 + 2400 = 4000.
            goody.g31.GoodsGroupDescription.List.RemoveAt(1);

            Assert.AreEqual(1600m, goody.g31.Count1.QuantityGoods,
                "После удаления авто сумма не пересчитана.");
        }

        [TestMethod]
        public void Count1_ShouldNotBeFilled_ForNotAutoGoody()
        {
            var goody = CreateGoody(G31GoodyKindMode.None);
            goody.g31.Count1.QuantityGoods = 7m;

            // The quantity 7 is set before the car item is added, so any overwrite by the sum 1600
            // would show.
            AddAuto(goody, "1600");

            Assert.AreEqual(7m, goody.g31.Count1.QuantityGoods,
                "Количество не авто-товара изменять нельзя.");
        }

        private static GTDGoody CreateAutoGoody()
        {
            return CreateGoody(G31GoodyKindMode.Avto);
        }

        private static GTDGoody CreateGoody(G31GoodyKindMode kindMode)
        {
            var gtd = new GTD(null, null) { Resolution = 1 };
            var goody = gtd.Goodys[0];
            goody.g31.GoodyKindMode = kindMode;
            goody.g31.GoodsGroupDescription.GoodsDescription = "AUTO";
            return goody;
        }

        private static GoodsGroupInformation AddAuto(GTDGoody goody, string engineVolume)
        {
            var auto = new GoodsGroupInformation(goody)
            {
                GoodsName = "AUTO",
                EngineVolume = engineVolume
            };
            goody.g31.GoodsGroupDescription.List.Add(auto);
            return auto;
        }
    }
}
