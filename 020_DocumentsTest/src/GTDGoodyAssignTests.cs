/*
 * Checks that GTDService.GetClone(source, false) carries goods properties across to the clone.
 * Each test loads a fresh GTD from a file in the deployed LoadSave folder, sets known values on
 * the first goods item, clones it, and asserts on the clone.
 */
using System.IO;
using BrokerDataClasses;
using BrokerDataClasses.Service;
using FluentAssertions;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using UnitTests;

namespace DocumentsTest
{
    [TestClass]
    [DeploymentItem(@"TestDocuments\LoadSave", @"TestDocuments\LoadSave")]
    public class GTDGoodyAssignTests : BaseDbTest
    {
        /// <summary>
        /// The DeploymentItem attribute on the class deploys the LoadSave folder that this path
        /// points into.
        /// </summary>
        static string TestFile => Path.Combine(fDocPath, "LoadSave", "1.xd3");

        [TestMethod]
        public void GTDGoody_Assign_CopiesG33_3MarkingFields()
        {
            var source = LoadGtd();
            // Values are set before cloning so the check proves they came from this source,
            // whatever the file holds.
            source.Goodys[0].G33_3MarkingGtin = "GTIN-A, GTIN-B";
            source.Goodys[0].G33_3MarkingNtins = "NTIN-1\r\nNTIN-2";

            var clone = GTDService.GetClone(source, false);

            clone.Goodys[0].G33_3MarkingGtin.Should().Be("GTIN-A, GTIN-B",
                "G33_3MarkingGtin должен копироваться через GTDGoody.Assign");
            clone.Goodys[0].G33_3MarkingNtins.Should().Be("NTIN-1\r\nNTIN-2",
                "G33_3MarkingNtins должен копироваться через GTDGoody.Assign");
        }

        [TestMethod]
        public void GTDGoody_Assign_CopiesAllProperties()
        {
            var source = LoadGtd();
            source.Goodys[0].G33_3MarkingGtin = "GTIN-TEST";
            source.Goodys[0].G33_3MarkingNtins = "NTIN-TEST";

            var clone = GTDService.GetClone(source, false);

            // The count is asserted first so that clone.Goodys[i] below stays in range.
            Assert.AreEqual(source.Goodys.Count, clone.Goodys.Count,
                "Количество товаров должно совпадать");

            for (var i = 0; i < source.Goodys.Count; i++)
            {
                // Compares every member structurally, so a goods property that the clone leaves at
                // its default fails here. The four named members are left out of the comparison.
                clone.Goodys[i].Should().BeEquivalentTo(source.Goodys[i], opts => opts
                    .Excluding(x => x.Name == "MainObject")
                    .Excluding(x => x.Name == "ElGoodyNum")
                    .Excluding(x => x.Name == "TotalGoodyNum")
                    .Excluding(x => x.Name == "GoodyNumManual"),
                    $"GTDGoody.Assign не скопировал все свойства (товар {i + 1}). " +
                    "Возможно, новое свойство добавлено в GTDGoody, но пропущено в Assign.");
            }
        }

        private static GTD LoadGtd()
        {
            // Each call builds a new instance, so the tests share no document state.
            var gtd = new GTD(null, null);
            gtd.LoadFromFile(TestFile);
            return gtd;
        }
    }
}
