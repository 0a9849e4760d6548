/*
 * Tests GTDService.TransformDataResolution2, which converts a declaration's data to Resolution 2.
 * Each test builds a fresh GTD, seeds legacy values, runs the transform and checks what moved,
 * what was kept and what was cleared. Some tests then switch back with
 * TransformDataResolution1ForTests to see whether box 31 text survives the round trip. The trailer
 * test seeds boxes 18 and 21 with the same legacy rows and checks both against one shared set of
 * expected rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using BrokerDataClasses;
using static BrokerDataClasses.AppData;
using BrokerDataClasses.Service;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using UnitTests;

namespace DocumentsTest.G31
{
    
    [TestClass]
    public class ResolutionTransformTests : BaseDbTest
    {
        /// <summary>
        /// Switches back only by setting Resolution 1 and rebuilding the box 31 strings; no data is
        /// converted back.
        /// </summary>
        private static void TransformDataResolution1ForTests(GTD gtd)
        {
            gtd.Resolution = 1;
            gtd.RecalcG31StringsForResolution();
        }
        #region Resolution transform tests

        [TestMethod]
        public void TransformDataResolution2_RoundTrip_EngineVolume()
        {
            GTD gtd = new GTD();
            gtd.Resolution = 1;
            GTDGoody goody = gtd.Goodys[0];
            // AUTO mode with an engine volume makes the Resolution 1 box 31 text include "ОБЪЕМ"
            // and 1998, which the precondition checks before transforming.
            goody.g31.GoodyKindMode = G31GoodyKindMode.AUTO;
            goody.g31.GoodsGroupDescription.GoodsDescription = "AUTO";
            GoodsGroupInformation classif = new GoodsGroupInformation(goody)
            {
                GoodsName = "AUTO",
                EngineVolume = "1998",
            };
            goody.g31.GoodsGroupDescription.List.Add(classif);
            gtd.RecalcG31StringsForResolution();

            string before = goody.g31.StringValue ?? string.Empty;
            Assert.IsTrue(
                before.Contains("ОБЪЕМ") && before.Contains("1998"),
                "Precondition failed: engine volume should appear for Resolution1.");

            GTDService.TransformDataResolution2(gtd);
            Assert.AreEqual(2, gtd.Resolution, "Resolution should be set to R2.");
            // The text "1998" must turn into the decimal 1998 in the Resolution 2 additions, and
            // that value alone must still yield the engine volume once the strings are rebuilt for
            // Resolution 1.
            Assert.AreEqual(
                1998M,
                goody.g31.GoodsGroupDescription.List[0].GoodsGroupInformation_r2_Additons.EngineVolumeMeasure,
                "Engine volume should be moved to R2 measure during transformation.");

            TransformDataResolution1ForTests(gtd);
            string after = goody.g31.StringValue ?? string.Empty;
            Assert.IsTrue(
                after.Contains("ОБЪЕМ") && after.Contains("1998"),
                "Engine volume should still appear after switching back to Resolution1.");
        }

        /// <summary>
        /// The identity card type and name are cleared by the transform and stay empty after
        /// switching back, since nothing restores them.
        /// </summary>
        [TestMethod]
        public void TransformDataResolution2_RoundTrip_IdentityCardDocCodeLost()
        {
            GTD gtd = new GTD();
            gtd.g2.IdentityCard.IdentityCardType = "ID1";
            gtd.g2.IdentityCard.IdentityCardName = "DOC";

            GTDService.TransformDataResolution2(gtd);
            TransformDataResolution1ForTests(gtd);

            Assert.AreEqual(
                string.Empty,
                gtd.g2.IdentityCard.IdentityCardType,
                "IdentityCardType is reset in R2 transform.");
            Assert.AreEqual(
                string.Empty,
                gtd.g2.IdentityCard.IdentityCardName,
                "IdentityCardName is reset in R2 transform.");
        }

        /// <summary>
        /// Document code 03011 with the short name "Контракт" must keep its name through the
        /// transform.
        /// </summary>
        [TestMethod]
        public void TransformDataResolution2_G44_DocumentName_ShortUnchanged()
        {
            GTD gtd = new GTD();
            gtd.Resolution = 1;
            GTDGoody goody = gtd.Goodys[0];
            G44_Data row = new G44_Data(goody);
            row.DocumentCode = "03011";
            row.DocumentName = "Контракт";
            goody.g44.List.Add(row);

            GTDService.TransformDataResolution2(gtd);

            Assert.AreEqual(
                "Контракт",
                row.DocumentName,
                "Короткое DocumentName не должно меняться при трансформации.");
        }

        /// <summary>
        /// A 250-character name with code XXXXX, which the assertion message treats as absent from
        /// the reference list, must stay exactly as it was.
        /// </summary>
        [TestMethod]
        public void TransformDataResolution2_G44_DocumentName_Exactly250_NoSprMatch_Unchanged()
        {
            GTD gtd = new GTD();
            gtd.Resolution = 1;
            GTDGoody goody = gtd.Goodys[0];
            G44_Data row = new G44_Data(goody);
            string long250 = new string('А', 250);
            row.DocumentCode = "XXXXX";
            row.DocumentName = long250;
            goody.g44.List.Add(row);

            GTDService.TransformDataResolution2(gtd);

            Assert.AreEqual(
                long250,
                row.DocumentName,
                "DocumentName не должно меняться, если код не найден в справочнике.");
        }

        /// <summary>
        /// Transport mode 31 is set on both boxes and the same four legacy rows are added to each,
        /// so both boxes must convert the same way.
        /// </summary>
        [TestMethod]
        public void TransformDataResolution2_G18G21_TrailersWithoutTypeBecomeSeparateTransports()
        {
            GTD gtd = new GTD();
            gtd.Resolution = 1;
            gtd.g18.TransportModeCode = "31";
            gtd.g21.TransportModeCode = "31";
            AddLegacyTransportRows(gtd.g18);
            AddLegacyTransportRows(gtd.g21);

            GTDService.TransformDataResolution2(gtd);

            AssertTransportRowsForTrailerScenario(gtd.g18.List, "g18");
            AssertTransportRowsForTrailerScenario(gtd.g21.List, "g21");
        }

        /// <summary>
        /// Clears the list first so that any default rows cannot change the expected count of six.
        /// </summary>
        private static void AddLegacyTransportRows(G18 graph)
        {
            graph.List.Clear();
            graph.List.Add(CreateLegacyRow(graph, "232AP05", "422AO03", "308"));
            graph.List.Add(CreateLegacyRow(graph, "232AP05", "521BM06", null));
            graph.List.Add(CreateLegacyRow(graph, "232AP05", "402AH03", "308"));
            graph.List.Add(CreateLegacyRow(graph, "123AK02", "927CO04", null));
        }

        /// <summary>
        /// Builds a legacy row in which the trailer sits in ActiveTransportIdentifier on the
        /// vehicle's row. Its type code is written to both fTransportKindCode and fType, and
        /// TransportSign starts false on every such row.
        /// </summary>
        private static TransportMeans CreateLegacyRow(
            G18 graph,
            string transportIdentifier,
            string trailerIdentifier,
            string trailerTypeCode)
        {
            return new TransportMeans(graph.MainObject)
            {
                TransportSign = false,
                TransportIdentifier = transportIdentifier,
                ActiveTransportIdentifier = trailerIdentifier,
                fTransportKindCode = trailerTypeCode,
                fType = trailerTypeCode
            };
        }

        /// <summary>
        /// Expected result for the seeded rows: vehicle 232AP05 gets its own row with TransportSign
        /// true, and its two trailers typed 308 follow as rows of that vehicle with sign false. The
        /// untyped trailer 521BM06 becomes a separate transport. Vehicle 123AK02 then gets its own
        /// row and its untyped trailer 927CO04 becomes another, giving six rows from four.
        /// </summary>
        private static void AssertTransportRowsForTrailerScenario(
            BindingList<TransportMeans> list,
            string graphName)
        {
            Assert.AreEqual(
                6,
                list.Count,
                graphName + ": unexpected row count after Resolution2 transform.");

            AssertTransportRow(list[0], "232AP05", null, null, true, graphName, 0);
            AssertTransportRow(list[1], "232AP05", "422AO03", "308", false, graphName, 1);
            AssertTransportRow(list[2], "232AP05", "402AH03", "308", false, graphName, 2);
            AssertTransportRow(list[3], "521BM06", null, null, true, graphName, 3);
            AssertTransportRow(list[4], "123AK02", null, null, true, graphName, 4);
            AssertTransportRow(list[5], "927CO04", null, null, true, graphName, 5);
        }

        private static void AssertTransportRow(
            TransportMeans row,
            string expectedTransport,
            string expectedTrailer,
            string expectedTrailerTypeCode,
            bool expectedTransportSign,
            string graphName,
            int rowIndex)
        {
            Assert.AreEqual(
                expectedTransport,
                row.TransportIdentifier,
                string.Format("{0}[{1}]: unexpected transport.", graphName, rowIndex));
            Assert.AreEqual(
                expectedTrailer,
                row.ActiveTransportIdentifier,
                string.Format("{0}[{1}]: unexpected trailer.", graphName, rowIndex));
            // A null expected type accepts a null, empty or whitespace TransportKindCode rather
            // than requiring one exact value.
            if (expectedTrailerTypeCode == null)
            {
                Assert.IsTrue(
                    string.IsNullOrWhiteSpace(row.TransportKindCode),
                    string.Format("{0}[{1}]: trailer type should be empty.", graphName, rowIndex));
            }
            else
            {
                Assert.AreEqual(
                    expectedTrailerTypeCode,
                    row.TransportKindCode,
                    string.Format("{0}[{1}]: unexpected trailer type.", graphName, rowIndex));
            }

            Assert.AreEqual(
                expectedTransportSign,
                row.TransportSign,
                string.Format("{0}[{1}]: unexpected TransportSign.", graphName, rowIndex));
        }

        #endregion
    }
}
