/*
 * Checks that a car goods item's engine volume enters its graph 31 text only once a resolution is
 * set. With Resolution 0, the recalculated text has no "ОБЪЕМ: " part. After Resolution becomes 1
 * and RecalcG31StringsForResolution runs, the text must hold both that label and the value 1998.
 */
using BrokerDataClasses;
using static BrokerDataClasses.AppData;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Sector.Core;
using UnitTests;
using System;

namespace DocumentsTest.G31
{
    [TestClass]
    public class EngineVolumeResolutionTests : BaseDbTest
    {
        [TestMethod]
        public void G31StringValue_EngineVolume_ShouldUpdate_WhenResolutionSetAfterRecalc()
        {
            var gtd = new GTD(null, null) { Resolution = 0 };
            var goody = gtd.Goodys[0];

            goody.g31.GoodyKindMode = G31GoodyKindMode.Avto;
            goody.g31.GoodsGroupDescription.GoodsDescription = "AUTO";

            var item = new GoodsGroupInformation(goody)
            {
                GoodsName = "AUTO",
                EngineVolume = "1998"
            };
            goody.g31.GoodsGroupDescription.List.Add(item);

            ((SaveObject)goody.g31).ReCalcStringValue();

            // StringValue may be null, so it is treated as empty before the search.
            Assert.IsFalse((((SaveObject)goody.g31).StringValue ?? string.Empty).Contains("ОБЪЕМ: "), "Precondition failed: engine volume appears without resolution.");

            gtd.Resolution = 1;
            gtd.RecalcG31StringsForResolution();

            var value = ((SaveObject)goody.g31).StringValue ?? string.Empty;
            Assert.IsTrue(value.Contains("ОБЪЕМ: ") && value.Contains("1998"),
                "Engine volume should appear in g31 after resolution is set.");
        }
    }
}
