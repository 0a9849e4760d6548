/*
 * Asserts that a KDT or KDTKTS document matches a GTD. The goods-count check runs first, then the
 * gB payment entries, then each goods item's g47 list, entry by entry. Both KDT kinds are passed
 * where a GTD is expected, so they share the gB comparison. The g47 walk has one copy per kind
 * because each casts to its own goods and g47 types. Failures are raised again with the gB or
 * goods index added to the message.
 */
using BrokerDataClasses;
using BrokerDataClasses.KDT;
using BrokerDataClasses.KDTKTS;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DocumentsTest
{
    public static class GTDAndKDTComparer
    {
        /// <summary>
        /// Order matters here: the g47 loop indexes the GTD's goods up to the KDTKTS goods count,
        /// so the count comparison comes before it.
        /// </summary>
        public static void CompareKDTKTSAndGTD(KDTKTS kdtkts, GTD gtd)
        {
            GTDComparer.CompareGoodysCount(kdtkts, gtd);
            CompareGBWoDate(kdtkts, gtd);

            CompareG47ItemsKDTKTS(kdtkts, gtd);
        }

        public static void CompareKDTAndGTD(BrokerDataClasses.KDT.KDT kdt, GTD gtd)
        {
            GTDComparer.CompareGoodysCount(kdt, gtd);
            CompareGBWoDate(kdt, gtd);

            CompareG47ItemsKDT(kdt, gtd);
        }

        /// <summary>
        /// Pairs the i-th KDT goods item with the i-th GTD item. The `as` casts give null on a type
        /// mismatch, and the IsNotNull asserts then report it.
        /// </summary>
        private static void CompareG47ItemsKDT(BrokerDataClasses.KDT.KDT kdt, GTD dt)
        {
            for (int i = 0; i < kdt.Goodys.Count; i++)
            {
                var kdtGoody = kdt.Goodys[i] as KDTGoody;
                var dtgoody = dt.Goodys[i];

                Assert.IsNotNull(kdtGoody);
                Assert.IsNotNull(dtgoody);
                var kdtG47 = kdtGoody.g47 as G47Kdt;
                var dtg47 = dtgoody.g47;
                Assert.IsNotNull(kdtG47);
                Assert.IsNotNull(dtg47);

                // Two null lists count as a match and are skipped. If only one is null, the
                // asserts below fail; for example, a null ResultList against a GTD List of 2
                // entries fails.
                if (kdtG47.ResultList != null || dtg47.List != null)
                {
                    Assert.IsNotNull(kdtG47.ResultList);
                    Assert.IsNotNull(dtg47.List);

                    // Any exception from the entry comparison, including an assertion failure,
                    // becomes one Assert.Fail with the original message plus the goods index. The
                    // null checks above sit outside this wrapper.
                    try
                    {
                        CompareG47ListItems(kdtG47.ResultList, dtg47.List);
                    }
                    catch (Exception e)
                    {
                        Assert.Fail(e.Message + Environment.NewLine + "g47 не соответвует, Goodys index" + i);
                    }
                }
            }
        }

        private static void CompareG47ItemsKDTKTS(KDTKTS kdtkts, GTD dt)
        {
            for (int i = 0; i < kdtkts.Goodys.Count; i++)
            {
                var kdtGoody = kdtkts.Goodys[i] as KDTKTSGoody;
                var dtgoody = dt.Goodys[i];

                Assert.IsNotNull(kdtGoody);
                Assert.IsNotNull(dtgoody);
                var kdtG47 = kdtGoody.g47 as G47KDTKTS;
                var dtg47 = dtgoody.g47;
                Assert.IsNotNull(kdtG47);
                Assert.IsNotNull(dtg47);

                if (kdtG47.ResultList != null || dtg47.List != null)
                {
                    Assert.IsNotNull(kdtG47.ResultList);
                    Assert.IsNotNull(dtg47.List);

                    try
                    {
                        CompareG47ListItems(kdtG47.ResultList, dtg47.List);
                    }
                    catch (Exception e)
                    {
                        Assert.Fail(e.Message + Environment.NewLine + "g47 не соответвует, Goodys index" + i);
                    }
                }
            }
        }

        private static void CompareG47ListItems(IList<G47Item> kdtList, IList<G47Item> gtdList)
        {
            // Comparing the counts first keeps the loop, which is bounded by the GTD count, from
            // indexing past the end of the KDT list. Entries are paired by position, so the same
            // entries in another order fail.
            Assert.AreEqual(kdtList.Count, gtdList.Count, "g47 не соответвует кол-во записей!");

            for (int i = 0; i < gtdList.Count; i++)
            {
                var kdtItem = kdtList[i];
                var gtdItem = gtdList[i];
                GTDComparer.CompareG47Item(kdtItem, gtdItem);
            }
        }

        /// <summary>
        /// Only the six payment fields below are compared for each gB entry, paired by position.
        /// Other members of the entries are not checked.
        /// </summary>
        private static void CompareGBWoDate(GTD expected, GTD real)
        {
            Assert.AreEqual(expected.gB.List.Count, real.gB.List.Count);
            for (int i = 0; i < expected.gB.List.Count; i++)
            {
                // Only AssertFailedException is caught and raised again with the entry index.
                // Other exceptions pass through unchanged.
                try
                {
                    var expectedItem = expected.gB.List[i];
                    var realItem = real.gB.List[i];
                    Assert.AreEqual(expectedItem.PaymentAmount, realItem.PaymentAmount, "PaymentAmount");
                    Assert.AreEqual(expectedItem.PaymentCurrencyCode, realItem.PaymentCurrencyCode, "PaymentCurrencyCode");
                    Assert.AreEqual(expectedItem.PaymentModeCode, realItem.PaymentModeCode, "PaymentModeCode");
                    Assert.AreEqual(expectedItem.PaymentWayCode, realItem.PaymentWayCode, "PaymentWayCode");
                    Assert.AreEqual(expectedItem.SumDT, realItem.SumDT, "SumDT");
                    Assert.AreEqual(expectedItem.SumDetailValid, realItem.SumDetailValid, "SumDetailValid");
                }
                catch (Microsoft.VisualStudio.TestTools.UnitTesting.AssertFailedException e) 
                {
                    Assert.Fail(e.Message + "\n gb item не соответвует, index" + i);
                }
            }
        }
    }
}
