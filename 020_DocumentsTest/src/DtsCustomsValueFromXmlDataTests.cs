/*
 * Checks that a goods item's customs value agrees across the declaration (g45 and the g12 total),
 * DTS-1 lines, DTS-2 method 6.1 items and the XML exported from them. The tests run with the
 * DtsCustomsValueFromXmlData setting on or off and under several rounding modes. Each test loads a
 * deployed .xd3 case into a GTD and may recalculate it through TableCosts.RecalcGoodys. It then
 * builds the DTS forms with Assign and compares values goods item by goods item. WithSettings
 * changes the global RoundProperty values only for the duration of a test body and puts them back
 * afterwards. Lookups by goods number turn the number into a position in gtd.Goodys and use that
 * same position in the DTS collections, so the code expects both sides to keep the same order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using BrokerDataClasses;
using BrokerDataClasses.DTS;
using BrokerDataClasses.DTS2;
using AllocationAlgorithm = BrokerDataClasses.AllocationAlgorithm;
using BrokerDataClasses.ElDoc;
using BrokerDataClasses.Property;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using UnitTests;

namespace DocumentsTest
{
    /// <summary>
    /// The two deployment items copy the case files into TestDocuments\DTS, the folder that the
    /// relative paths below are joined to through fDocPath.
    /// </summary>
    [TestClass]
    [DeploymentItem(@"TestDocuments\DTS\dts_customs_value_from_xml.xd3", @"TestDocuments\DTS")]
    [DeploymentItem(@"TestDocuments\DTS\dt_dts_allocated_charges.xd3", @"TestDocuments\DTS")]
    public class DtsCustomsValueFromXmlDataTests : BaseDbTest
    {
        /// <summary>
        /// Path relative to fDocPath, read by LoadCaseDocument for every test except the
        /// allocated-charges one.
        /// </summary>
        private const string CaseFile = @"DTS\dts_customs_value_from_xml.xd3";
        /// <summary>
        /// Used only as the second mode in the test for lines saved without the setting.
        /// </summary>
        private const int OldRoundingMode = 3;
        /// <summary>
        /// Rounding mode used by most tests here; the first test also runs the same checks under
        /// mode 4.
        /// </summary>
        private const int G45FinalRoundingMode = 5;

        /// <summary>
        /// После пересчета расходов г.45 каждого товара совпадает
        /// с г.25а ДТС-1 и ДТС-2.
        /// </summary>
        [TestMethod]
        public void DtRecalc_AllocatedTransportAndInsurance_EqualsDtsForEveryGoody()
        {
            // Every assertion inside must hold for both rounding modes, including the exact
            // amounts for goods item 8.
            foreach (int mode in new[] { 4, G45FinalRoundingMode })
            {
                WithSettings(mode, true, () =>
                {
                    GTD gtd = new GTD(null, null);
                    gtd.LoadFromFile(Path.Combine(fDocPath, @"DTS\dt_dts_allocated_charges.xd3"));

                    // The 4601814.19 checked here is the stored value, which differs from the
                    // 4601814.16 produced after recalculation. This proves that loading alone did
                    // not recalculate.
                    Assert.AreEqual(409, gtd.Goodys.Count);
                    Assert.AreEqual(4601814.19m, Goody(gtd, 8).g45,
                        "Открытие документа не должно менять сохраненный расчет.");

                    // Recalculation must come before the DTS forms are built, because Assign
                    // copies whatever values the declaration holds at that moment.
                    gtd.TableCosts.RecalcGoodys();

                    DTS1 dts1 = CreateDts1(gtd);
                    DTSout_CUType dts2 = CreateDts2Method61(gtd);

                    // For item 8 the three DTS-1 amounts 4100665.88 + 379719.61 + 121428.67 add up
                    // to exactly 4601814.16, the recalculated g45 asserted just below.
                    Assert.AreEqual(4100665.88m, Line(dts1, gtd, 8).G11a_2);
                    Assert.AreEqual(379719.61m, Line(dts1, gtd, 8).G17);
                    Assert.AreEqual(121428.67m, Line(dts1, gtd, 8).G19);
                    Assert.AreEqual(4601814.16m, Goody(gtd, 8).g45);

                    // Compares by position, which assumes that DTS-1 lines and DTS-2 items follow
                    // gtd.Goodys order.
                    for (int i = 0; i < gtd.Goodys.Count; i++)
                    {
                        Assert.AreEqual(dts1.Goodys[i].G25a, gtd.Goodys[i].g45,
                            "Режим {0}, товар {1}: ДТ = ДТС-1", mode, gtd.Goodys[i].GoodyNum);
                        Assert.AreEqual(dts2.DTSout_CUGoodsCustomsCost[i].NationalDeclaredCustomsCost,
                            gtd.Goodys[i].g45,
                            "Режим {0}, товар {1}: ДТ = ДТС-2", mode, gtd.Goodys[i].GoodyNum);
                    }

                    // Totals over all 409 lines show that the allocated transport and insurance
                    // charges are fully distributed to the goods items.
                    Assert.AreEqual(5442746.08m, dts1.Goodys.Sum(g => g.G17));
                    Assert.AreEqual(2042842.82m, dts1.Goodys.Sum(g => g.G19));
                    // The declaration total g12 must equal the sum of per-item g45, so no rounding
                    // remainder is left outside the goods items.
                    Assert.AreEqual(gtd.Goodys.Sum(g => g.g45), gtd.g12);

                    // Повторный пересчет не должен менять г.45.
                    decimal[] before = gtd.Goodys.Select(g => g.g45).ToArray();
                    // A second recalculation on unchanged data must produce identical g45 values
                    // item for item.
                    gtd.TableCosts.RecalcGoodys();
                    CollectionAssert.AreEqual(before, gtd.Goodys.Select(g => g.g45).ToArray(),
                        "Повторный пересчет не должен повторно добавлять остатки.");
                });
            }
        }

        /// <summary>
        /// Вычеты (гр.21) распределяются по товарам; г.45 ДТ совпадает
        /// с г.25а ДТС-1 и ДТС-2 с учетом вычетов.
        /// </summary>
        [TestMethod]
        public void DtRecalc_Deductions_EqualsDtsForEveryGoody()
        {
            WithSettings(G45FinalRoundingMode, true, () =>
            {
                GTD gtd = LoadCaseDocument();

                // Deductions of 137.13 KZT are spread by cost price, the same way the grouped test
                // spreads its charges.
                gtd.TableCosts.TotalG21.CurrencyCode = "KZT";
                gtd.TableCosts.TotalG21.AllocationAlgorithm = AllocationAlgorithm.CostPrice;
                gtd.TableCosts.TotalG21.Value = 137.13m;
                gtd.TableCosts.RecalcGoodys();

                DTS1 dts1 = CreateDts1(gtd);
                DTSout_CUType dts2 = CreateDts2Method61(gtd);

                // The allocated deductions must add back to exactly 137.13, which means the
                // rounding leftovers are absorbed in some goods item.
                Assert.AreEqual(137.13m, dts1.Goodys.Sum(g => g.G21));

                for (int i = 0; i < gtd.Goodys.Count; i++)
                {
                    Assert.AreEqual(dts1.Goodys[i].G25a, gtd.Goodys[i].g45,
                        "Товар {0}: ДТ = ДТС-1 с вычетами", gtd.Goodys[i].GoodyNum);
                    Assert.AreEqual(dts2.DTSout_CUGoodsCustomsCost[i].NationalDeclaredCustomsCost,
                        gtd.Goodys[i].g45,
                        "Товар {0}: ДТ = ДТС-2 с вычетами", gtd.Goodys[i].GoodyNum);
                }

                Assert.AreEqual(gtd.Goodys.Sum(g => g.g45), gtd.g12);
            });
        }

        /// <summary>
        /// Итоговый товар со списком: г.45 равна сумме г.45 строк списка
        /// и совпадает с г.25а ДТС-1, а инвойс ДТС-1 округляется отдельно
        /// (45,39 при г.45 = 45,40).
        /// </summary>
        [TestMethod]
        public void DtRecalc_GroupedGoody_RoundsInvoiceSeparatelyAsInDts()
        {
            WithSettings(G45FinalRoundingMode, true, () =>
            {
                GTD gtd = LoadCaseDocument();
                // The first goods item becomes the total item, and the next two become its list
                // lines.
                GTDGoody rest = gtd.Goodys[0];
                GTDGoody[] details = gtd.Goodys.Skip(1).Take(2).ToArray();

                // IsLoaded is false while the item structure is rebuilt and is set back to true in
                // finally, even if an edit throws.
                gtd.IsLoaded = false;
                try
                {
                    gtd.Goodys.Clear();
                    gtd.ListGoodys.Clear();
                    gtd.IsListGoodys = true;
                    gtd.Goodys.Add(rest);
                    foreach (GTDGoody detail in details)
                    {
                        // Two detail lines of 0.05 each add up to the 0.10 quantity given to the
                        // total item and to the invoice total.
                        detail.g42.Count = 0.05m;
                        gtd.ListGoodys.Add(detail);
                        detail.TotalGoodyID = rest.ID;
                        detail.IsListGoodys = true;
                    }
                    rest.IsTotalGoody = true;
                    BrokerDataClasses.TableCosts tc = gtd.TableCosts;
                    // The transport and insurance totals are reset to zero and switched to KZT
                    // with cost-price allocation, so that only the 0.01 set below is distributed.
                    foreach (TotalValue tv in new[] { tc.TotalG17, tc.TotalG19 })
                    {
                        tv.Value = 0m;
                        tv.CurrencyCode = "KZT";
                        tv.AllocationAlgorithm = AllocationAlgorithm.CostPrice;
                    }
                    rest.g42.Count = 0.10m;
                    tc.TotalInvoiceValue.Count = 0.10m;
                    // This 0.01 is the whole difference between the invoice 45.39 and g45 45.40:
                    // 45.39 + 0.01 = 45.40.
                    tc.TotalG17.Value = 0.01m;
                }
                finally
                {
                    gtd.IsLoaded = true;
                }

                // The mode is set after the document is reloaded and before the recalculation that
                // depends on it.
                gtd.TableCosts.CalcCostMode = CalcCostMode.ExcludeMargins;
                gtd.TableCosts.RecalcGoodys();

                DTS1 dts1 = CreateDts1(gtd);

                // The DTS-1 invoice is rounded by itself to 45.39. The total item's g45 is 45.40,
                // and it equals both the sum of the detail lines' g45 and the DTS-1 g25a.
                Assert.AreEqual(45.39m, dts1.Goodys[0].G11a_2);
                Assert.AreEqual(45.40m, rest.g45);
                Assert.AreEqual(dts1.Goodys[0].G25a, rest.g45);
                Assert.AreEqual(details.Sum(g => g.g45), rest.g45);
                Assert.AreEqual(rest.g45, gtd.g12);
            });
        }

        /// <summary>
        /// Recalculates with the setting on and then checks the exported DTS-1 XML and the
        /// line-by-line agreement between DTS-1 and the declaration.
        /// </summary>
        [TestMethod]
        public void DtRecalc_WithXmlSetting_EqualsDtsAndExportedXml()
        {
            WithSettings(G45FinalRoundingMode, true, () =>
            {
                GTD gtd = LoadCaseDocument();

                gtd.TableCosts.RecalcGoodys();

                DTS1 dts1 = CreateDts1(gtd);
                // The last argument is passed unchanged to ElDocSave.CreateDocument; DTS-1 exports
                // use false and DTS-2 uses true.
                XmlDocument xml = Export(dts1, "CustomsValueDeclaration_v1_5_DTS1.xml", false);
                AssertXmlCustomsValues(xml);

                for (int i = 0; i < gtd.Goodys.Count; i++)
                {
                    Assert.AreEqual(dts1.Goodys[i].G25a, gtd.Goodys[i].g45,
                        "Товар {0}: ДТ = ДТС после пересчета", gtd.Goodys[i].GoodyNum);
                }
                Assert.AreEqual(gtd.Goodys.Sum(g => g.g45), gtd.g12);
            });
        }

        /// <summary>
        /// Runs without WithSettings, so it only reads the stored declaration values without
        /// building any DTS form.
        /// </summary>
        [TestMethod]
        public void CaseDocument_G45AndG12_AsInKeden()
        {
            GTD gtd = LoadCaseDocument();

            Assert.AreEqual(409, gtd.Goodys.Count);
            // The stored g45 of item 2 is 397002.76, one tiyn above the 397002.75 that the DTS
            // forms compute from the XML graphs.
            Assert.AreEqual(397002.76m, Goody(gtd, 2).g45);
            Assert.AreEqual(76575684.66m, gtd.g12);
        }

        [TestMethod]
        public void Dts1_G25aIsSumOfXmlGraphs_DtNotChanged()
        {
            WithSettings(G45FinalRoundingMode, true, () =>
            {
                GTD gtd = LoadCaseDocument();
                DTS1 dts1 = CreateDts1(gtd);

                // With the setting on, g25a is taken from the graph sum rather than from g45,
                // which is why item 2 shows 397002.75 here against 397002.76 in the declaration.
                Assert.AreEqual(397002.75m, Line(dts1, gtd, 2).G25a);
                Assert.AreEqual(4608007.37m, Line(dts1, gtd, 8).G25a);
                Assert.IsTrue(Line(dts1, gtd, 2).IsG25FromXmlData);
                Assert.IsFalse(Line(dts1, gtd, 2).IsG25aFromGTD);

                foreach (GoodyCost line in dts1.Goodys)
                {
                    // The rule g25a = g12 + g20 - g24 is checked on every line, not only on the
                    // sampled items.
                    Assert.AreEqual(line.G12 + line.G20 - line.G24, line.G25a, "г.25а = г.12 + г.20 - г.24");
                }

                // Building DTS-1 must leave the declaration's own g45 and g12 unchanged.
                Assert.AreEqual(397002.76m, Goody(gtd, 2).g45, "ДТ настройка не меняет.");
                Assert.AreEqual(76575684.66m, gtd.g12, "ДТ настройка не меняет.");
            });
        }

        [TestMethod]
        public void Dts1_G25bRoundedByMathRules()
        {
            WithSettings(G45FinalRoundingMode, true, () =>
            {
                GTD gtd = LoadCaseDocument();
                DTS1 dts1 = CreateDts1(gtd);

                // For item 116, 63503.22 / 453.87 is about 139.914998, just below the midpoint.
                // Rounding away from zero to two places therefore gives 139.91.
                Assert.AreEqual(453.87m, dts1.USDRate);
                Assert.AreEqual(63503.22m, Line(dts1, gtd, 116).G25a);
                Assert.AreEqual(139.91m, Line(dts1, gtd, 116).G25b);

                foreach (GoodyCost line in dts1.Goodys)
                {
                    // The same rounding rule is checked for every line against the document rate.
                    Assert.AreEqual(
                        decimal.Round(line.G25a / dts1.USDRate, 2, MidpointRounding.AwayFromZero),
                        line.G25b);
                }
            });
        }

        [TestMethod]
        public void Dts1_LineEdit_RecalculatesG25a()
        {
            WithSettings(G45FinalRoundingMode, true, () =>
            {
                GTD gtd = LoadCaseDocument();
                GoodyCost line = Line(CreateDts1(gtd), gtd, 2);

                // Raising G17 by 1 must move g25a from 397002.75 to 397003.75, so the property
                // setter recalculates the line at once.
                line.G17 += 1m;

                Assert.AreEqual(397003.75m, line.G25a);
            });
        }

        [TestMethod]
        public void Dts1_KedenXml_G25aIsSumOfXmlGraphs()
        {
            WithSettings(G45FinalRoundingMode, true, () =>
            {
                // The same graph-sum checks are made on the XML as on the in-memory DTS-1.
                XmlDocument xml = Export(CreateDts1(LoadCaseDocument()), "CustomsValueDeclaration_v1_5_DTS1.xml", false);
                AssertXmlCustomsValues(xml);
            });
        }

        [TestMethod]
        public void Dts1_SettingOff_G25aEqualsG45()
        {
            // With the setting off, the DTS-1 line takes g45 as it stands, 397002.76, and does not
            // flag the value as coming from XML data.
            WithSettings(G45FinalRoundingMode, false, () =>
            {
                GTD gtd = LoadCaseDocument();
                GoodyCost line = Line(CreateDts1(gtd), gtd, 2);

                Assert.IsFalse(line.IsG25FromXmlData);
                Assert.AreEqual(397002.76m, line.G25a);
            });
        }

        /// <summary>
        /// Строки ДТС-1, сохраненные без настройки, при открытии
        /// с включенной настройкой не пересчитываются.
        /// </summary>
        [TestMethod]
        public void Dts1_SavedBeforeUpdate_NotChangedOnOpen()
        {
            // Each mode reloads the document, serializes lines built with the setting off, then
            // deserializes them with the setting on.
            foreach (int mode in new[] { G45FinalRoundingMode, OldRoundingMode })
            {
                GTD gtd = LoadCaseDocument();

                DTS1 dts1 = null;
                List<string> saved = null;
                List<decimal[]> before = null;
                // Lines are serialized and their g25a/g25b captured while the setting is off; both
                // results leave the lambda through the captured locals.
                WithSettings(mode, false, () =>
                {
                    dts1 = CreateDts1(gtd);
                    saved = dts1.Goodys.Select(Serialize).ToList();
                    before = dts1.Goodys.Select(s => new[] { s.G25a, s.G25b }).ToList();
                });

                // Reading back with the setting on must not recalculate: both g25a and g25b must
                // match the values captured at save time.
                WithSettings(mode, true, () =>
                {
                    for (int i = 0; i < saved.Count; i++)
                    {
                        // The index i stands for both the saved line and the goods item, so the
                        // message number assumes the same order.
                        GoodyCost line = Deserialize(dts1, saved[i]);
                        Assert.AreEqual(before[i][0], line.G25a,
                            "Режим {0}, товар #{1}: г.25а", mode, gtd.Goodys[i].GoodyNum);
                        Assert.AreEqual(before[i][1], line.G25b,
                            "Режим {0}, товар #{1}: г.25б", mode, gtd.Goodys[i].GoodyNum);
                    }
                });

                // Без настройки г.25б товара 116 сохранена как 139,92.
                Assert.AreEqual(139.92m, before[GoodyIndex(gtd, 116)][1], "Режим {0}: старое округление г.25б", mode);
            }
        }

        [TestMethod]
        public void Dts1_SavedWithSetting_KeepsValuesAfterOpen()
        {
            WithSettings(G45FinalRoundingMode, true, () =>
            {
                GTD gtd = LoadCaseDocument();
                DTS1 dts1 = CreateDts1(gtd);
                GoodyCost line = Line(dts1, gtd, 116);

                // A round trip through serialize and deserialize must keep the XML-data flag, g25a
                // and the 139.91 rounding.
                GoodyCost saved = Deserialize(dts1, Serialize(line));

                Assert.IsTrue(saved.IsG25FromXmlData);
                Assert.AreEqual(line.G25a, saved.G25a);
                Assert.AreEqual(139.91m, saved.G25b);
            });
        }

        /// <summary>
        /// Метод 6.1: г.25а = г.12 + г.20 - г.24 до и после распределения,
        /// правка гр.17 пересчитывает г.25а.
        /// </summary>
        [TestMethod]
        public void Dts2Method61_G25aIsSumOfXmlGraphs_AlsoAfterAllocation()
        {
            WithSettings(G45FinalRoundingMode, true, () =>
            {
                GTD gtd = LoadCaseDocument();
                DTSout_CUType dts2 = CreateDts2Method61(gtd);

                // The DTS-2 items carry the same graph-sum amounts as DTS-1: 397002.75 for item 2
                // and 139.91 USD for item 116.
                Assert.AreEqual(397002.75m, Item(dts2, gtd, 2).NationalDeclaredCustomsCost);
                Assert.AreEqual(4608007.37m, Item(dts2, gtd, 8).NationalDeclaredCustomsCost);
                Assert.AreEqual(139.91m, Item(dts2, gtd, 116).DollarDeclaredCustomsCost);
                Assert.IsFalse(Item(dts2, gtd, 2).IsCustomsCostFromGTD);

                AssertDts2G25aIsSumOfGraphs(dts2);

                // Allocation is run on the already built DTS-2, and the graph-sum rule must still
                // hold for every item afterwards.
                new BrokerDataClasses.DTS2.TableCosts(dts2).Allocate(true);

                AssertDts2G25aIsSumOfGraphs(dts2);

                GoodsCustomsCostType lv = Item(dts2, gtd, 2);
                decimal before25a = lv.NationalDeclaredCustomsCost;
                // Adding 1 to border transport charges (graph 17) must raise the national customs
                // value by exactly 1.
                lv.DTS_CUCustomsCostCalculation.DTSMethod1.Method1AdditionalSum.BorderTransportCharges += 1m;
                Assert.AreEqual(before25a + 1m, lv.NationalDeclaredCustomsCost,
                    "Правка гр.17 пересчитывает 25а.");
            });
        }

        [TestMethod]
        public void Dts2Method61_KedenXml_G25aIsSumOfXmlGraphs()
        {
            WithSettings(G45FinalRoundingMode, true, () =>
            {
                // The DTS-2 export uses its own template and passes true to CreateDocument, unlike
                // the DTS-1 exports.
                XmlDocument xml = Export(
                    CreateDts2Method61(LoadCaseDocument()), "CustomsValueDeclaration_v1_5_DTS2.xml", true);

                AssertXmlCustomsValues(xml);
            });
        }

        [TestMethod]
        public void Dts2Method61_SettingOff_G25aEqualsG45()
        {
            // With the setting off, the item is marked as taking its value from the declaration
            // and holds g45 397002.76 unrounded.
            WithSettings(G45FinalRoundingMode, false, () =>
            {
                GTD gtd = LoadCaseDocument();
                GoodsCustomsCostType line = Item(CreateDts2Method61(gtd), gtd, 2);

                Assert.IsTrue(line.IsCustomsCostFromGTD);
                Assert.AreEqual(397002.76m, line.NationalDeclaredCustomsCost);
            });
        }

        /// <summary>
        /// Для каждого товара ДТС-2: г.25а = г.12 + г.20 - г.24,
        /// г.25б = г.25а / курс USD с математическим округлением.
        /// </summary>
        private static void AssertDts2G25aIsSumOfGraphs(DTSout_CUType dts2)
        {
            // DTS-2 has the same rule as DTS-1: the national value is basis plus additions minus
            // deductions, and the USD value is national / USDRate rounded away from zero to two
            // places.
            foreach (GoodsCustomsCostType cost in dts2.DTSout_CUGoodsCustomsCost)
            {
                DTSMethod1Type m = cost.DTS_CUCustomsCostCalculation.DTSMethod1;
                Assert.AreEqual(
                    m.Method1CalculationBasis.BasisNationalAmount
                        + m.Method1AdditionalSum.TotalAdditionalSum
                        - m.Method1Deduction.TotalDeductionAmount,
                    cost.NationalDeclaredCustomsCost,
                    "Товар #{0}: г.25а = г.12 + г.20 - г.24", cost.GTDGoodsNumber);

                Assert.AreEqual(
                    decimal.Round(cost.NationalDeclaredCustomsCost / dts2.USDRate, 2, MidpointRounding.AwayFromZero),
                    cost.DollarDeclaredCustomsCost,
                    "Товар #{0}: г.25б", cost.GTDGoodsNumber);
            }
        }

        /// <summary>
        /// Each goods item in the exported XML must satisfy basis + additions - deductions = KZT
        /// customs value. Items 2 and 116 are also checked against fixed amounts.
        /// </summary>
        private static void AssertXmlCustomsValues(XmlDocument xml)
        {
            // XPath needs these prefixes bound to the namespaces of the exported document; without
            // them the queries below find no nodes.
            XmlNamespaceManager ns = new XmlNamespaceManager(xml.NameTable);
            ns.AddNamespace("cacdo", "urn:EEC:M:CA:ComplexDataObjects:v1.8.1");
            ns.AddNamespace("casdo", "urn:EEC:M:CA:SimpleDataObjects:v1.8.1");

            XmlNodeList items = xml.SelectNodes("//cacdo:CVDGoodsItemDetails", ns);
            // The XML must hold one goods element for each of the 409 items in the case document.
            Assert.AreEqual(409, items.Count);

            foreach (XmlNode item in items)
            {
                string ordinal = item.SelectSingleNode("casdo:ConsignmentItemOrdinal", ns).InnerText;
                decimal customsKzt = XmlAmount(item, "casdo:CustomsValueAmount[@currencyCode='KZT']", ns);
                decimal customsUsd = XmlAmount(item, "casdo:CustomsValueAmount[@currencyCode='USD']", ns);
                // The descendant paths find the method 1 totals wherever they sit inside the item.
                // A missing block counts as zero through XmlAmount.
                decimal basis = XmlAmount(item, ".//cacdo:Method1BasisCalculationDetails/casdo:TotalAmount", ns);
                decimal additional = XmlAmount(item, ".//cacdo:Method1AddCostsDetails/casdo:TotalAmount", ns);
                decimal deduction = XmlAmount(item, ".//cacdo:Method1DeductionDetails/casdo:TotalAmount", ns);

                Assert.AreEqual(basis + additional - deduction, customsKzt,
                    "XML, товар #{0}: г.25а = г.12 + г.20 - г.24", ordinal);

                // The ordinal is compared as text, so exactly "2" and "116" select the spot
                // checks.
                if (ordinal == "2")
                {
                    Assert.AreEqual(397002.75m, customsKzt);
                }

                if (ordinal == "116")
                {
                    Assert.AreEqual(139.91m, customsUsd);
                }
            }
        }

        /// <summary>
        /// A missing node gives zero, so an item without a deduction block still fits the sum rule.
        /// Parsing uses the invariant culture so that a dot decimal separator parses the same on
        /// any machine culture.
        /// </summary>
        private static decimal XmlAmount(XmlNode item, string xpath, XmlNamespaceManager ns)
        {
            XmlNode node = item.SelectSingleNode(xpath, ns);
            return node == null
                ? decimal.Zero
                : decimal.Parse(node.InnerText, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Wraps the single DTS in the list that CreateDocument takes and fills in the template
        /// found by ResolveTemplatePath.
        /// </summary>
        private static XmlDocument Export(Sector.Core.SaveObject dts, string template, bool zeroDecimal)
        {
            return new ElDocSave
            {
                XMLTemplate = ResolveTemplatePath(template)
            }.CreateDocument(new List<Sector.Core.SaveObject> { dts }, zeroDecimal);
        }

        /// <summary>
        /// Looks first in the application's Templates folder, then in SectorTS\Addons\Templates
        /// under every ancestor of the test base directory, from nearest to farthest. The first
        /// existing file wins. The test fails at once with the file name if none exists.
        /// </summary>
        private static string ResolveTemplatePath(string fileName)
        {
            var candidates = new List<string>
            {
                Path.Combine(fAppPath, "Templates", fileName)
            };

            for (DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent)
            {
                candidates.Add(Path.Combine(dir.FullName, "SectorTS", "Addons", "Templates", fileName));
            }

            string path = candidates.FirstOrDefault(File.Exists);
            Assert.IsNotNull(path, "Template not found: " + fileName);
            return path;
        }

        /// <summary>
        /// Writes the line with DoSerialize into a string, which Deserialize can read back.
        /// </summary>
        private static string Serialize(GoodyCost line)
        {
            StringBuilder sb = new StringBuilder();
            line.DoSerialize(sb, false);
            return sb.ToString();
        }

        private static GoodyCost Deserialize(DTS1 owner, string body)
        {
            XmlDocument doc = new XmlDocument();
            // The serialized body is wrapped in a Root element because an XML document needs a
            // single root, and the body is loaded as a fragment of child nodes.
            doc.LoadXml("<Root>" + body + "</Root>");

            GoodyCost line = new GoodyCost(owner);
            // A new line owned by the given DTS-1 reads the child nodes back through Desialize.
            // That is how a saved line is reopened under the settings active at this call.
            line.Desialize(doc.DocumentElement.ChildNodes);
            return line;
        }

        /// <summary>
        /// A DTS-1 with these constructor arguments is filled from the declaration by Assign, so it
        /// reflects the declaration's state at call time.
        /// </summary>
        private static DTS1 CreateDts1(GTD gtd)
        {
            DTS1 dts = new DTS1(null, 1, false, null, null);
            dts.Assign(gtd);
            return dts;
        }

        /// <summary>
        /// ДТС-2 по методу 6.1 (основа — метод 1) в тенге;
        /// даты расчета и курса берутся из даты ДТ.
        /// </summary>
        private static DTSout_CUType CreateDts2Method61(GTD gtd)
        {
            // Form 2 uses method 6 with base method 1, in KZT. The calculation and rate dates are
            // both set to the declaration date gA.Date before Assign copies the goods.
            DTSout_CUType dts = new DTSout_CUType(gtd)
            {
                FormDTS = 2,
                DT = gtd,
                CustomsCostMethodCode = "6",
                BaseMethodCode = "1",
                CurrencyCode = "KZT",
                DateCalculate = gtd.gA.Date,
                CurrencyDate = gtd.gA.Date
            };
            dts.Assign(gtd);
            return dts;
        }

        /// <summary>
        /// The round mode and XML-data setting live in the global AppData properties. Both are
        /// restored in finally so that a failing assertion cannot leak settings into later tests.
        /// </summary>
        private static void WithSettings(int mode, bool customsValueFromXmlData, Action action)
        {
            RoundProperty r = AppData.Properties.RoundProperty;
            int oldMode = r.TableCostRoundMode;
            bool oldXmlSetting = r.DtsCustomsValueFromXmlData;

            try
            {
                r.TableCostRoundMode = mode;
                r.DtsCustomsValueFromXmlData = customsValueFromXmlData;
                action();
            }
            finally
            {
                r.TableCostRoundMode = oldMode;
                r.DtsCustomsValueFromXmlData = oldXmlSetting;
            }
        }

        /// <summary>
        /// Returns the position of the item with the given goods number. A missing number fails the
        /// test with that number instead of indexing with -1.
        /// </summary>
        private static int GoodyIndex(GTD gtd, int goodyNum)
        {
            int index = gtd.Goodys.ToList().FindIndex(g => g.GoodyNum == goodyNum);
            Assert.AreNotEqual(-1, index, "В документе нет товара " + goodyNum);
            return index;
        }

        /// <summary>
        /// Returns the declaration goods item found by goods number.
        /// </summary>
        private static GTDGoody Goody(GTD gtd, int goodyNum)
        {
            return gtd.Goodys[GoodyIndex(gtd, goodyNum)];
        }

        /// <summary>
        /// Uses the declaration position to index DTS-1 lines, relying on the same order.
        /// </summary>
        private static GoodyCost Line(DTS1 dts1, GTD gtd, int goodyNum)
        {
            return dts1.Goodys[GoodyIndex(gtd, goodyNum)];
        }

        /// <summary>
        /// Uses the declaration position to index the DTS-2 items, in the same way as Line.
        /// </summary>
        private static GoodsCustomsCostType Item(DTSout_CUType dts2, GTD gtd, int goodyNum)
        {
            return dts2.DTSout_CUGoodsCustomsCost[GoodyIndex(gtd, goodyNum)];
        }

        /// <summary>
        /// The existence check makes a missing deployment item fail with the full path, rather than
        /// failing later inside LoadFromFile.
        /// </summary>
        private GTD LoadCaseDocument()
        {
            string path = Path.Combine(fDocPath, CaseFile);
            Assert.IsTrue(File.Exists(path), "File not found: " + path);

            GTD gtd = new GTD(null, null);
            gtd.LoadFromFile(path);
            return gtd;
        }
    }
}
