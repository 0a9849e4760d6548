/*
 * Exercises declaration goods the way the goods pages change them: adding, numbering and deleting
 * goods, grouping goods into lists under a total goods item, and long operations that put off the
 * totals. It also covers the KDT, KTS2 and PGC documents built from a declaration, Excel import of
 * DocG40 rows and their display. Each test builds a new GTD, clears its goods and adds them
 * through helpers, so the numbers and sums come only from those adds. GoodyNum, g22 and the totals
 * follow changes made to Goodys and ListGoodys. The restriction-sign start date is static and is
 * restored in finally.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using BrokerDataClasses;
using BrokerDataClasses.KTS;
using BrokerDataClasses.PaymentGuaranteeCalculation;
using BrokerDataClasses.Service;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Broker.GTD.R2.G31Components.ViewModels;
using BrokerDataClasses.Excel;
using ClosedXML.Excel;

namespace Tests
{
    /// <summary>
    /// Товары декларации так, как с ними работают страницы товаров (GTDGoods, GTDGoodsList, окно
    /// группировки в списки): нумерация, итоги, списки, документы, построенные по ДТ.
    /// </summary>
    [TestClass]
    public class BrokerPagesTests
    {
        /// <summary>
        /// Gross weight is brutto and net weight one less; the invoice cost goes to g42, and the
        /// origin is always CN. For example 11 and 100 give g35 11, g38 10 and g42 100.
        /// </summary>
        private static GTDGoody AddGoody(GTD gtd, string g33, decimal brutto, decimal invoice)
        {
            GTDGoody goody = new GTDGoody(gtd) { ID = Guid.NewGuid(), g33 = g33, g35 = brutto, g38 = brutto - 1 };
            goody.g34.Code = "CN";
            goody.g42.Count = invoice;
            gtd.Goodys.Add(goody);
            return goody;
        }

        /// <summary>
        /// Copies the goody's code, origin and four preference codes into the group key, so
        /// CreateListGoodys gathers every goods item that matches it.
        /// </summary>
        private static GroupGoody GroupOf(GTDGoody goody)
        {
            return new GroupGoody
            {
                G33 = goody.g33,
                G34 = goody.g34.Code,
                PrefSbor = goody.g36.Tax.Code,
                PrefDuty = goody.g36.Duty.Code,
                PrefExcise = goody.g36.Excise.Code,
                PrefNDS = goody.g36.NDS.Code,
                Enabled = true
            };
        }

        [TestMethod]
        public void AddedGoodsAreNumberedAndFillTheDeclarationTotals()
        {
            GTD gtd = new GTD();
            gtd.Goodys.Clear();
            AddGoody(gtd, "8471300000", 11, 100);
            AddGoody(gtd, "8471410000", 21, 250);

            CollectionAssert.AreEqual(new[] { 1, 2 }, gtd.Goodys.Select(s => s.GoodyNum).ToArray());
            Assert.AreEqual(2, gtd.GoodyCount);
            // Gross weights sum to 11 + 21 = 32 and invoice costs to 100 + 250 = 350.
            Assert.AreEqual(32m, gtd.TableCosts.SumWeightBrutto);
            Assert.AreEqual(350m, gtd.g22.Count);
        }

        [TestMethod]
        public void GoodsOfALoadedListAreNumberedByTheDocumentTheyAreGivenTo()
        {
            GTD gtd = new GTD();
            gtd.Goodys.Clear();
            GTD loaded = new GTD();
            AddGoody(loaded, "1", 1, 10);
            // The goods list comes from another declaration. Goods added through gtd afterwards
            // are still numbered and summed on gtd: number 2, and 10 + 20 = 30.
            gtd.Goodys = loaded.Goodys;

            AddGoody(gtd, "2", 2, 20);

            Assert.AreEqual(2, gtd.Goodys[1].GoodyNum);
            Assert.AreEqual(30m, gtd.g22.Count);
        }

        [TestMethod]
        public void DeletingATotalGoodyTakesItsListAndRenumbersTheRest()
        {
            GTD gtd = new GTD();
            gtd.Goodys.Clear();
            GTDGoody first = AddGoody(gtd, "8471300000", 11, 100);
            AddGoody(gtd, "8471300000", 21, 250);
            GTDGoody other = AddGoody(gtd, "6403990000", 5, 40);
            // The first two goods share code and origin, so they form the list; the third stays a
            // goods item of its own.
            Guid totalID = gtd.CreateListGoodys(GroupOf(first));

            // As the goods page deletes the goody shown: its list goods first, then the goody.
            gtd.DeleteListGoodys(totalID);
            // Removing the total leaves the third goods item, which is renumbered from 2 to 1 and
            // is the only one counted in g22.
            gtd.Goodys.RemoveAt(0);

            Assert.AreEqual(0, gtd.ListGoodys.Count);
            Assert.AreEqual(1, other.GoodyNum);
            Assert.AreEqual(40m, gtd.g22.Count);
        }

        [TestMethod]
        public void GroupedGoodsBecomeAListUnderANumberedTotal()
        {
            GTD gtd = new GTD();
            gtd.Goodys.Clear();
            GTDGoody first = AddGoody(gtd, "8471300000", 11, 100);
            AddGoody(gtd, "6403990000", 5, 40);
            AddGoody(gtd, "8471300000", 21, 250);

            // Goods 1 and goods 3 match the key and goods 2 does not. The new total takes index 0,
            // and goods 2 is renumbered 2.
            Guid totalID = gtd.CreateListGoodys(GroupOf(first));

            GTDGoody total = gtd.Goodys[0];
            Assert.AreEqual(totalID, total.ID);
            Assert.IsTrue(total.IsTotalGoody);
            CollectionAssert.AreEqual(new[] { 1, 2 }, gtd.Goodys.Select(s => s.GoodyNum).ToArray());
            // ElGoodyNum numbers goods within their list, starting again at 1.
            CollectionAssert.AreEqual(new[] { 1, 2 }, gtd.ListGoodys.Select(s => s.ElGoodyNum).ToArray());
            Assert.IsTrue(gtd.ListGoodys.All(s => s.IsListGoodys && s.TotalGoodyID == totalID && s.TotalGoodyNum == 1));
            // The total holds 11 + 21 = 32 gross and 100 + 250 = 350 invoice. Adding goods 2's 40
            // gives the declaration's 390.
            Assert.AreEqual(32m, total.g35);
            Assert.AreEqual(350m, total.g42.Count);
            // The total is not counted twice: its list goods are.
            Assert.AreEqual(390m, gtd.g22.Count);
        }

        [TestMethod]
        public void RemovingAListGoodyRecalculatesItsTotal()
        {
            GTD gtd = new GTD();
            gtd.Goodys.Clear();
            GTDGoody first = AddGoody(gtd, "8471300000", 11, 100);
            AddGoody(gtd, "8471300000", 21, 250);
            Guid totalID = gtd.CreateListGoodys(GroupOf(first));

            // The list goody with 11 gross and 100 invoice is removed, so the one left is
            // renumbered 1 and the total drops to 21 and 250.
            gtd.ListGoodys.RemoveAt(0);
            gtd.CalcSumListGoodys(totalID);

            Assert.AreEqual(1, gtd.ListGoodys[0].ElGoodyNum);
            Assert.AreEqual(21m, gtd.Goodys[0].g35);
            Assert.AreEqual(250m, gtd.g22.Count);
        }

        [TestMethod]
        public void GroupingInALongOperationTotalsTheDeclarationAtItsEnd()
        {
            GTD gtd = new GTD();
            gtd.Goodys.Clear();
            GTDGoody first = AddGoody(gtd, "8471300000", 11, 100);
            AddGoody(gtd, "8471300000", 21, 250);
            // The first call's result says whether this call opened the operation; a second call
            // while it is open returns false.
            bool started = gtd.StartLongOperWith47();

            Assert.IsFalse(gtd.StartLongOperWith47());
            gtd.CreateListGoodys(GroupOf(first));
            gtd.g22.Count = 0;
            // Ending with false does not recompute, so g22 keeps the 0 set above. Only ending with
            // the first call's result totals the declaration, giving 350 from the two list goods.
            gtd.EndLongOperChangeg42g45(false);
            Assert.AreEqual(0m, gtd.g22.Count);
            gtd.EndLongOperChangeg42g45(started);

            Assert.AreEqual(350m, gtd.g22.Count);
        }

        [TestMethod]
        public void DocumentsBuiltFromADeclarationCarryItsGoods()
        {
            GTD gtd = new GTD();
            gtd.Goodys.Clear();
            GTDGoody first = AddGoody(gtd, "8471300000", 11, 100);
            AddGoody(gtd, "6403990000", 5, 40);
            AddGoody(gtd, "8471300000", 21, 250);
            gtd.CreateListGoodys(GroupOf(first));

            BrokerDataClasses.KDT.KDT kdt = new BrokerDataClasses.KDT.KDT();
            kdt.Assign(gtd);
            KTS2 kts = new KTS2();
            kts.Assign(gtd);
            PGC pgc = new PGC();
            pgc.Assign(gtd);

            CollectionAssert.AreEqual(gtd.Goodys.Select(s => s.g33).ToArray(), kdt.Goodys.Select(s => s.g33).ToArray());
            Assert.IsTrue(kdt.Goodys.All(s => s is BrokerDataClasses.KDT.KDTGoody && s.MainObject == kdt));
            // The KDT takes over the declaration's list of two goods as well as its goods.
            Assert.AreEqual(2, kdt.ListGoodys.Count);
            CollectionAssert.AreEqual(gtd.Goodys.Select(s => s.g35).ToArray(), kts.Goodys.Select(s => s.g35).ToArray());
            // KTS list goods keep the ID of the declaration's total as their TotalGoodyID.
            Assert.IsTrue(kts.ListGoodys.All(s => s.TotalGoodyID == gtd.Goodys[0].ID));
            // The declaration's values are the KTS values before correction.
            Assert.AreEqual(350m, kts.Goodys[0].PreviousInvoicedCost);
            Assert.AreEqual(350m, kts.Goodys[0].InvoicedCost);
            CollectionAssert.AreEqual(new[] { 1, 2 }, pgc.Goodys.Select(s => s.GoodyNum).ToArray());
            Assert.AreEqual(350m, pgc.Goodys[0].g42.Count);
            // The copies are the document's own: editing one leaves the declaration as it was.
            kdt.Goodys[0].g42.Count = 1;
            pgc.Goodys[0].g34.Code = "KZ";
            Assert.AreEqual(350m, gtd.Goodys[0].g42.Count);
            Assert.AreEqual("CN", gtd.Goodys[0].g34.Code);
        }

        [TestMethod]
        public void RestrictionSignsGroupGoodsOnlyFromTheirStartDate()
        {
            DateTime saved = AppData.Properties.G33Property.StartDateTimeOfUseRestrictionSign;
            try
            {
                // The start date is set one day after the first declaration's date.
                AppData.Properties.G33Property.StartDateTimeOfUseRestrictionSign = new DateTime(2026, 1, 1);
                GTD gtd = new GTD();
                gtd.Goodys.Clear();
                gtd.gA.Date = new DateTime(2025, 12, 31);
                GTDGoody first = AddGoody(gtd, "8471300000", 11, 100);
                GTDGoody second = AddGoody(gtd, "8471300000", 21, 250);
                first.RestrictionSign = "A";
                second.RestrictionSign = "B";

                // Before the start date, different restriction signs do not split the group, so
                // both goods go into the list.
                gtd.CreateListGoodys(GroupOf(first));
                Assert.AreEqual(2, gtd.ListGoodys.Count);

                gtd = new GTD();
                gtd.Goodys.Clear();
                gtd.gA.Date = new DateTime(2026, 1, 1);
                first = AddGoody(gtd, "8471300000", 11, 100);
                second = AddGoody(gtd, "8471300000", 21, 250);
                first.RestrictionSign = "A";
                second.RestrictionSign = "B";
                GroupGoody group = GroupOf(first);
                // From the start date, the group's sign A takes only the first goods item.
                group.RestrictionSign = "A";

                gtd.CreateListGoodys(group);
                Assert.AreEqual(1, gtd.ListGoodys.Count);
            }
            finally
            {
                AppData.Properties.G33Property.StartDateTimeOfUseRestrictionSign = saved;
            }
        }

        [TestMethod]
        public void DictionariesOfAGoodsBoxAreTakenAtTheDeclarationDate()
        {
            GTD gtd = new GTD();
            gtd.Goodys.Clear();
            GTDGoody goody = AddGoody(gtd, "8471300000", 11, 100);

            // With no declaration date set, today's date is used; once gA.Date is set, only its
            // date part is used and the time is dropped.
            Assert.AreEqual(DateTime.Today, GTDService.GetDocumentDate(goody.g44));
            gtd.gA.Date = new DateTime(2025, 3, 4, 10, 30, 0);
            Assert.AreEqual(new DateTime(2025, 3, 4), GTDService.GetDocumentDate(goody.g44));
        }

        [TestMethod]
        public void Box16IsEmptiedWhenNoGoodsLeftHaveAnOrigin()
        {
            GTD gtd = new GTD();
            gtd.Goodys.Clear();
            GTDGoody goody = AddGoody(gtd, "8471300000", 11, 100);
            goody.g34.Code = "";
            gtd.g16.Code = "CN";
            gtd.g16.Name = "КИТАЙ";

            // The only goods item has an empty origin, so box 16 is emptied to null, not to empty
            // strings.
            gtd.DoAfterMultipleGoodsRemoval();

            Assert.IsNull(gtd.g16.Code);
            Assert.IsNull(gtd.g16.Name);
        }

        [TestMethod]
        public void CreateDobavLists_PutsListGoodsInPlaceOfTheirTotal()
        {
            var gtd = new GTD();
            gtd.Goodys.Clear();
            var first = new GTDGoody(gtd) { ID = Guid.NewGuid(), g33 = "1" };
            var total = new GTDGoody(gtd) { ID = Guid.NewGuid(), IsTotalGoody = true };
            var last = new GTDGoody(gtd) { ID = Guid.NewGuid(), g33 = "4" };
            // The total sits between goods "1" and "4"; its list goods "2" and "3" are kept in
            // ListGoodys.
            gtd.Goodys.AddRange(new[] { first, total, last });
            gtd.ListGoodys.Add(new GTDGoody(gtd) { ID = Guid.NewGuid(), g33 = "2", IsListGoodys = true, TotalGoodyID = total.ID });
            gtd.ListGoodys.Add(new GTDGoody(gtd) { ID = Guid.NewGuid(), g33 = "3", IsListGoodys = true, TotalGoodyID = total.ID });
            gtd.IsListGoodys = true;

            // The list goods take the total's place in order, the total itself is dropped, and all
            // list flags and links are cleared.
            gtd.CreateDobavLists(false);

            CollectionAssert.AreEqual(new[] { "1", "2", "3", "4" }, gtd.Goodys.Select(g => g.g33).ToArray());
            Assert.AreEqual(0, gtd.ListGoodys.Count);
            Assert.IsFalse(gtd.IsListGoodys || gtd.Goodys.Any(g => g.IsListGoodys || g.TotalGoodyID != Guid.Empty));
        }

        [TestMethod]
        public void SetDocFeatureActions_SetTheFeatureOfDocumentsThatHaveNone()
        {
            var gtd = new GTD();
            gtd.Goodys.Clear();
            var goody = new GTDGoody(gtd);
            gtd.Goodys.Add(goody);
            var plain = new G44_Data(goody) { DocumentCode = "03011" };
            var marked = new G44_Data(goody) { DocumentCode = "04021", PriznacDocNum = 2 };
            // One document has a code and no feature, one already has feature 2, and one has
            // neither.
            goody.g44.List.AddRange(new[] { plain, marked, new G44_Data(goody) });

            // The argument 1 is the feature that the returned actions set; they change nothing
            // until they are run.
            var actions = new BrokerDataClasses.R2.Utility.AutoFillDocFeatureService(gtd, null).GetSetDocFeatureActions(1);
            actions.ForEach(a => a());

            // Only the coded document without a feature gets an action. The marked one keeps 2,
            // and the blank one gets no action.
            Assert.AreEqual(1, actions.Count);
            Assert.AreEqual(1, plain.PriznacDocNum);
            Assert.AreEqual(2, marked.PriznacDocNum);
        }

        private static Guid ListOf(GTD gtd, string g33)
        {
            // Adds a single goods item and makes a list around it, returning the new total's ID.
            GTDGoody goody = new GTDGoody(gtd) { ID = Guid.NewGuid(), g33 = g33, g35 = 2, g38 = 1 };
            goody.g34.Code = "CN";
            gtd.Goodys.Add(goody);
            return gtd.CreateListGoodys(new GroupGoody { G33 = g33, G34 = "CN", PrefSbor = goody.g36.Tax.Code,
                PrefDuty = goody.g36.Duty.Code, PrefExcise = goody.g36.Excise.Code, PrefNDS = goody.g36.NDS.Code, Enabled = true });
        }

        /// <summary>
        /// Декларация говорит главному окну, когда вкладку списков товаров надо закрыть.
        /// </summary>
        [TestMethod]
        public void TheListTabClosesOnlyWhenTheLastListIsRemoved()
        {
            GTD gtd = new GTD();
            Guid first = ListOf(gtd, "8471300000");
            Guid second = ListOf(gtd, "6403990000");
            int raised = 0;
            gtd.NeedCloseTabListGoodys += (s, e) => raised++;

            // One list is still left, so the event is not raised.
            gtd.DeleteListGoodys(first);
            Assert.AreEqual(0, raised);

            gtd.DeleteListGoodys(second);
            Assert.AreEqual(1, raised);
        }

        [TestMethod]
        public void ExcelImportLoadsMappedRowsAndReportsBadCells()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + "-g40-import.xlsx");
            using (var book = new XLWorkbook())
            {
                var sheet = book.AddWorksheet("1");
                sheet.Cell("A1").Value = "Номер";
                sheet.Cell("A2").Value = "N-1";
                sheet.Cell("B2").Value = new DateTime(2024, 2, 1);
                // Text with a comma as the decimal separator, which is read as 12.345.
                sheet.Cell("C2").Value = "12,345";
                sheet.Cell("A4").Value = "N-2";
                sheet.Cell("B4").Value = "не дата";
                book.SaveAs(file);
            }
            var good = new GTDGoody();
            var list = new BindingList<DocG40>();
            string error = null;
            bool truncated = false;
            var import = new ExcelImport();
            try
            {
                import.Open(file);
                // Rows up to the last used row, row 4, are returned, including the blank row 3.
                Assert.AreEqual(4, import.GetFirst15().Count);
                var fields = new List<FieldData>
                {
                    new FieldData { ExcelCol = "A", FieldName = "DocNumber" },
                    new FieldData { ExcelCol = "B", FieldName = "DocDate" },
                    new FieldData { ExcelCol = "C", FieldName = "CustomsCost" },
                    new FieldData { ExcelCol = "D", FieldName = "" }
                };
                import.LoadData(fields, list, 2, 0, good, ref error, ref truncated, false);
            }
            finally
            {
                import.Close();
                File.Delete(file);
            }

            // Row 3 is empty and skipped; row 4 has a date that does not parse and is left out.
            Assert.AreEqual(1, list.Count);
            Assert.AreEqual("N-1", list[0].DocNumber);
            Assert.AreEqual(new DateTime(2024, 2, 1), list[0].DocDate);
            Assert.AreEqual(12.345m, list[0].CustomsCost);
            // Each loaded row is attached to the goods item passed in.
            Assert.AreSame(good, list[0].MainObject);
            StringAssert.StartsWith(error, "Строка 4, столбец B");
            // GetPropertyToLoad lists the DocG40 properties an import can fill, and CurUSD is
            // among them.
            CollectionAssert.Contains(ExcelImport.GetPropertyToLoad(typeof(DocG40)).ConvertAll(p => p.Property), "CurUSD");
        }

        [TestMethod]
        public void VisibleDocG40_QuantityDisplay_PrefersTextThenShortNameThenCode()
        {
            DocG40 doc = new DocG40();
            VisibleDocG40ViewModel row = new VisibleDocG40ViewModel(doc, 1);
            // With nothing set, the display is an empty string.
            Assert.AreEqual(string.Empty, row.SupplementaryGoodsQuantityDisplay);

            doc.SupplementaryGoodsQuantity.QuantityGoods = 3m;
            Assert.AreEqual("3", row.SupplementaryGoodsQuantityDisplay);

            doc.SupplementaryGoodsQuantity.Unit.Code = "796";
            // Order of preference as traced: the quantity alone, then the quantity with the unit
            // code, then the short name in place of the code. StringValue, when set, replaces the
            // whole display.
            Assert.AreEqual("3 796", row.SupplementaryGoodsQuantityDisplay);

            doc.SupplementaryGoodsQuantity.Unit.ShortName = "шт";
            Assert.AreEqual("3 шт", row.SupplementaryGoodsQuantityDisplay);

            doc.SupplementaryGoodsQuantity.StringValue = "три штуки";
            Assert.AreEqual("три штуки", row.SupplementaryGoodsQuantityDisplay);
        }
    }
}
