/*
 * Tests the format-logical control checks that AppData.FLK returns by function ID, one for each
 * kind of document. These are the declaration (GTD), its corrections (KDT/KTS), the customs value
 * declarations (DTS) and the transit declaration (TD). CleanGtd builds an export declaration that
 * passes every check; each GTD test breaks one field, finds the result in the matching box, then
 * restores or rebuilds it. Cleanup resets shared static state by re-enabling the LocalFLKConfig
 * switches and clearing the catalogs facade the transit test sets. Declaration rules read
 * BaseDictionary lists, so those tests need WPF and load a two-code TNVED table first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BaseDict;
using BrokerDataClasses;
using BrokerDataClasses.Spr;
using BrokerDataClasses.DTS;
using BrokerDataClasses.DTS2;
using BrokerDataClasses.KDTKTS;
using BrokerDataClasses.KTS;
using BrokerDataClasses.Transit;
using Cat.Desktop.SDK.Dtos;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Sector.Core;

namespace Tests
{
    [TestClass]
    public class FLKTests
    {
        [TestCleanup]
        public void Cleanup()
        {
            LocalFLKConfig.EnableAll();
            AppData.CatalogsFacade = null;
        }

        /// <summary>
        /// Каталог мер нетарифного регулирования: для любого кода - меры A1 (категория b) и C1 (категория a) для процедуры 40.
        /// </summary>
        private class Catalogs : ICatalogsFacade, IKzntmService
        {
            /// <summary>
            /// Returns the same object, so one instance serves as both the facade and its measure
            /// service.
            /// </summary>
            public IKzntmService Kzntm => this;

            /// <summary>
            /// Ignores the code and date. The transit test relies on A1 being the category b
            /// measure, since declaring A1 clears the result.
            /// </summary>
            public Task<IEnumerable<(KEDEN_NTMTARDto tar, KEDEN_NTMTABDto tab, KEDEN_NTMCATDto cat)>> GetFilteredData(string tnved, DateTime date)
            {
                IEnumerable<(KEDEN_NTMTARDto tar, KEDEN_NTMTABDto tab, KEDEN_NTMCATDto cat)> list = new[]
                {
                    (new KEDEN_NTMTARDto { NTM_COD = "A1", B37 = "40", NTM_CAT = "b" }, new KEDEN_NTMTABDto(), new KEDEN_NTMCATDto()),
                    (new KEDEN_NTMTARDto { NTM_COD = "C1", B37 = "40", NTM_CAT = "a" }, new KEDEN_NTMTABDto(), new KEDEN_NTMCATDto())
                };
                // Task.FromResult returns an already completed task, so awaiting callers continue
                // at once.
                return Task.FromResult(list);
            }
        }

        /// <summary>
        /// Holds one code without an end date and one whose validity has ended before today.
        /// </summary>
        private class TnvedProvider : ILegacyDataProvider
        {
            public bool CanHandle(string table)
            {
                return table == "Tnved";
            }

            public IEnumerable GetData(string table)
            {
                return new[]
                {
                    new sprTnvedRec { Code = "0101210000", BeginDate = new DateTime(2017, 1, 1) },
                    new sprTnvedRec { Code = "0101290000", BeginDate = new DateTime(2017, 1, 1), EndDate = new DateTime(2022, 1, 1) }
                };
            }
        }

        /// <summary>
        /// Правила ДТ и КДТ берут справочники (BaseDictionary), а это окно WPF: под Mono их класс не загружается.
        /// </summary>
        private static void NeedsWpf()
        {
            if (Type.GetType("Mono.Runtime") != null)
            {
                Assert.Inconclusive("PresentationFramework недоступен под Mono");
            }
        }

        /// <summary>
        /// The provider is set before sprTnved is created so the dictionary loads these two codes.
        /// </summary>
        private static void LoadTnved()
        {
            BaseDictSettings.DataProvider = new TnvedProvider();
            AppData.Dictionarys = new DictionaryList { new sprTnved() };
        }

        /// <summary>
        /// Экспортная ДТ с одним товаром, на которой правила 023 ничего не находят.
        /// </summary>
        private static GTD CleanGtd()
        {
            // Runs the WPF check first, so a Mono run stops as inconclusive before any dictionary
            // is created.
            NeedsWpf();
            LoadTnved();
            GTD gtd = new GTD();
            // Declaration and execution dates are today, so the first TNVED code is in force and
            // date rules find nothing to report.
            gtd.gA.Date = DateTime.Today;
            gtd.g50_g54.ExecutionDate = DateTime.Today;
            gtd.Regime.Direction = Direction.Export;
            gtd.Regime.RegimeCode = "10";
            gtd.g24.Code = "010";
            // The weights 10 and 9 and the value 100 match the table of costs totals set below,
            // which keeps the totals consistent.
            GTDGoody goody = new GTDGoody { MainObject = gtd, GoodyNum = 1, g33 = "0101210000", g35 = 10, g38 = 9, g45 = 100 };
            goody.g34.Code = "CN";
            goody.g36.Duty.Code = "ZZ";
            goody.g42.Count = 100;
            goody.g31.GoodsGroupDescription.List.Add(new GoodsGroupInformation { GoodsName = "Лошади", Quantity = 1, Unit = new Unit { Code = "796" } });
            goody.g47.List.Add(new G47Item { PaymentType = PaymentType.Fee });
            gtd.Goodys.Add(goody);
            gtd.TableCosts.TotalInvoiceValue.Count = 100;
            gtd.TableCosts.TotalCustomsValue = 100;
            gtd.TableCosts.TotalWeightBrutto = 10;
            gtd.TableCosts.TotalWeightNetto = 9;
            // The cost test later pairs a wrong invoice total with NotCalc to get its two box 42
            // results.
            gtd.TableCosts.CalcCostMode = CalcCostMode.Calc42to45;
            return gtd;
        }

        /// <summary>
        /// Проверка, которую ExecFLK берёт по FunctionsID ленты, — проверка документа вызывающего.
        /// </summary>
        [TestMethod]
        public void FunctionsId_FindsTheCheckOfItsDocument()
        {
            // Pairs each ribbon function ID with the check class expected for it; several buttons
            // share one check class.
            var expected = new[]
            {
                (FunctionsID.GTD, "flkGTD"),
                (FunctionsID.GTDВыгрузка, "flkGTD"),
                (FunctionsID.Кнопка_выполнения_форматно_логического_контроля, "flkGTD"),
                (FunctionsID.KDT, "flkKDT"),
                (FunctionsID.Кнопка_выполнения_форматно_логического_контроля_КДТ, "flkKDT"),
                (FunctionsID.KTS, "flkKTS"),
                (FunctionsID.Кнопка_выполнения_форматно_логического_контроля_КТС, "flkKTS"),
                (FunctionsID.Кнопка_проверки_полноты_отображения_ДТС_в_ЦУ, "flkDTS")
            };
            foreach (var (id, check) in expected)
            {
                BaseFLK flk = AppData.FLK.GetFunction((int)id);
                Assert.AreEqual(check, flk.GetType().Name, id.ToString());
                // The returned check carries the ID it was requested by, even where the class is
                // shared.
                Assert.AreEqual((int)id, flk.ID);
            }
        }

        [TestMethod]
        public void Gtd_RunnerRunsRulesAndHonoursConfig()
        {
            GTD gtd = CleanGtd();
            // Function 0 is the declaration check used by every GTD test.
            BaseFLK flk = AppData.FLK.GetFunction(0);
            Assert.AreEqual(0, flk.Exec(gtd).Count);

            // Вес брутто 0: правило графы 35 и расхождение с общей таблицей расходов.
            gtd.Goodys[0].g35 = 0;
            // Single is applied to box 35 results only, because other boxes report too. GoodyIndex
            // 1 for the only goods shows the index counts from 1.
            FLKResult result = flk.Exec(gtd).Single(r => r.Box == Box.a35_goods_weight_gross);
            Assert.AreEqual(Box.a35_goods_weight_gross, result.Box);
            Assert.AreEqual(1, result.GoodyIndex);
            StringAssert.Contains(result.Description, "графа 35");

            // Turning off DT_35_001 removes the box 35 result, while other results may remain.
            LocalFLKConfig.DT_35_001_Enabled = false;
            Assert.AreEqual(0, flk.Exec(gtd).Count(r => r.Box == Box.a35_goods_weight_gross));

            // Код ТН ВЭД, не действующий на дату графы А.
            gtd.Goodys[0].g35 = 10;
            // Weight is restored first so only the TNVED change is tested; this code's validity
            // ended before today.
            gtd.Goodys[0].g33 = "0101290000";
            StringAssert.Contains(flk.Exec(gtd).Single(r => r.Box == Box.a33_goods_code).Description, "Код ТНВЭД не актуален");
        }

        [TestMethod]
        public void Gtd_TableCostsGoodsAndDates()
        {
            GTD gtd = CleanGtd();
            BaseFLK flk = AppData.FLK.GetFunction(0);

            // Итог по счёту не равен сумме графы 42 по товарам; режим "Не рассчитывать".
            gtd.TableCosts.TotalInvoiceValue.Count = 99;
            gtd.TableCosts.CalcCostMode = CalcCostMode.NotCalc;
            // An invoice total of 99 against a goods sum of 100 yields two box 42 results. Both
            // fields are restored right after.
            Assert.AreEqual(2, flk.Exec(gtd).Count(r => r.Box == Box.a42_g42_cost));
            gtd.TableCosts.TotalInvoiceValue.Count = 100;
            gtd.TableCosts.CalcCostMode = CalcCostMode.Calc42to45;

            // Импорт, графа 24 = 080: в графе 43 недопустим метод 1; для ИМ 70 графа 45 не заполняется.
            gtd.Regime.Direction = Direction.Import;
            gtd.Regime.RegimeCode = "70";
            gtd.g24.Code = "080";
            // Valuation method 1 in box 43 under deal character 080 gives exactly one result for
            // goods 1.
            gtd.Goodys[0].g43.CodePlase = "1";
            gtd.Goodys[0].g36.Excise.Code = "Z";
            gtd.Goodys[0].g36.NDS.Code = "ZZ";
            var results = flk.Exec(gtd);
            Assert.AreEqual(1, results.Count(r => r.Box == Box.a43_selection && r.GoodyIndex == 1));
            StringAssert.Contains(results.Single(r => r.Box == Box.a45_total_cust_cost).Description, "не должна заполняться графа 45");

            // Дата графы 54 вне срока доверенности; дата документа графы 44 истекла.
            gtd = CleanGtd();
            // The power of attorney ended yesterday while execution is today, which puts box 54
            // outside its term.
            gtd.g50_g54.AuthoritesDocumentDate = DateTime.Today.AddDays(-10);
            gtd.g50_g54.AuthoritesDocumentComplationAuthorityDate = DateTime.Today.AddDays(-1);
            // Document 07011 with an end date of yesterday is reported in box 44 as expired for
            // goods 1.
            gtd.Goodys[0].g44.List.Add(new G44_Data { DocumentCode = "07011", PriznacDocNum = 1, DocumentEndDate = DateTime.Today.AddDays(-1) });
            results = flk.Exec(gtd);
            Assert.AreEqual(1, results.Count(r => r.Box == Box.a54_executon_date));
            StringAssert.Contains(results.Single(r => r.Box == Box.a44_10_processing_cost).Description, "№07011 просрочена для товара №1");
        }

        [TestMethod]
        public void Gtd_MarkingCodesInG31_10()
        {
            GTD gtd = CleanGtd();
            BaseFLK flk = AppData.FLK.GetFunction(0);
            G31_10 g31_10 = gtd.Goodys[0].g31.G31_10;
            g31_10.MarkingCodeTypeFlag = true;
            // With the marking flag set, a range of two well-formed codes passes.
            g31_10.CIM.Add(new G31_10.CIMRange { First = "KZ-ABC123-ABCDEFGHIJ", Second = "KZ-ABC123-ABCDEFGHIK" });
            Assert.AreEqual(0, flk.Exec(gtd).Count);

            // A leading X puts the second range's first code out of format.
            g31_10.CIM.Add(new G31_10.CIMRange { First = "XKZ-ABC123-ABCDEFGHIJ", Second = "KZ-ABC123-ABCDEFGHIK" });
            StringAssert.Contains(flk.Exec(gtd).Single(r => r.Box == Box.a31_another_breed).Description, "не соответствует формату кода");

            // With the flag cleared and the bad range removed, a space inside a code is still
            // reported, and it becomes the only result.
            g31_10.MarkingCodeTypeFlag = false;
            g31_10.CIM.RemoveAt(1);
            g31_10.CIM[0].First = "KZ ABC";
            StringAssert.Contains(flk.Exec(gtd).Single().Description, "пробельные символы");
        }

        [TestMethod]
        public void Kdtkts_DatesAgainstDtAndToday()
        {
            NeedsWpf();
            // Function 1 checks a correction against its source declaration in DT.
            BaseFLK flk = AppData.FLK.GetFunction(1);
            GTD dt = new GTD();
            dt.gA.Date = DateTime.Today;
            KDTKTS kdt = new KDTKTS { DT = dt };
            kdt.gA.Date = DateTime.Today;
            kdt.g50_g54.ExecutionDate = DateTime.Today;
            Assert.AreEqual(0, flk.Exec(kdt).Count);

            // Backdating the source declaration and the execution date gives two results. One says
            // the correction is out of date at GA; the other says the date differs from today.
            dt.gA.Date = DateTime.Today.AddDays(-1);
            kdt.g50_g54.ExecutionDate = DateTime.Today.AddDays(-1);
            var results = flk.Exec(kdt);
            Assert.AreEqual(2, results.Count);
            Assert.IsTrue(results.Any(r => r.GraphName == "GA" && r.Description.Contains("КДТ не актуальна")));
            Assert.IsTrue(results.Any(r => r.Description.Contains("не соответствует системной дате")));
            // Passing a GTD to this check must throw exactly Exception, since ThrowsException does
            // not accept a subtype.
            Assert.ThrowsException<Exception>(() => flk.Exec(new GTD()));
        }

        [TestMethod]
        public void Dts_G5AndPreviousDtInG8()
        {
            // Function 3 accepts both DTS1 and DTSout_CUType documents.
            BaseFLK flk = AppData.FLK.GetFunction(3);
            DTS1 dts1 = new DTS1();
            // An empty box 5 is the only error, and one document in it clears the error.
            Assert.AreEqual("Не заполнена 5 графа ДТС", flk.Exec(dts1).Single().Description);
            dts1.G5.List.Add(new G44_Data { DocumentCode = "04021" });
            Assert.AreEqual(0, flk.Exec(dts1).Count);

            // Cost method 6 with base method 2 requires box 8 to name the earlier declaration.
            DTSout_CUType dts2 = new DTSout_CUType { CustomsCostMethodCode = "6", BaseMethodCode = "2" };
            Assert.AreEqual("В 8 графе ДТС-2 не заполнен Рег. номер прошлой ДТ", flk.Exec(dts2).Single().Description);
            dts2.G8.List.Add(new G44_Data());
            // Once a row carries a registration number, the empty first row no longer triggers the
            // missing-number message. The filled row still lacks the goods number and is reported
            // as goods 2.
            dts2.G8.List.Add(new G44_Data { PrevDocPost = "55201", PrevDocDate = DateTime.Today, PrevDocRegId = "0001234" });
            Assert.AreEqual("В графе 8 ДТС-2 для товара 2 не заполнен \"Номер товара прошлой ДТ\"", flk.Exec(dts2).Single().Description);
            // Base method 1 drops the box 8 requirement.
            dts2.BaseMethodCode = "1";
            Assert.AreEqual(0, flk.Exec(dts2).Count);
        }

        [TestMethod]
        public void Dts2_G8OfEmptyRowsOnlyIsReported()
        {
            // Cost method 2 with only an empty row in box 8 still counts as an unfilled
            // registration number.
            DTSout_CUType dts2 = new DTSout_CUType { CustomsCostMethodCode = "2" };
            dts2.G8.List.Add(new G44_Data());
            Assert.AreEqual("В 8 графе ДТС-2 не заполнен Рег. номер прошлой ДТ", AppData.FLK.GetFunction(3).Exec(dts2).Single().Description);
        }

        [TestMethod]
        public void Td_G40AndNonTariffMeasures()
        {
            // Function 4 checks transit declarations.
            BaseFLK flk = AppData.FLK.GetFunction(4);
            TD td = new TD();
            TDGoody goody = new TDGoody { GoodyNum = 1, g33_1 = "0101210000", RestrictionSign_lorlavio = "" };
            // A DT row with a five-digit post and a seven-digit number passes.
            goody.g40.List.Add(new BrokerDataClasses.Transit.DocG40 { PrevDocCod = "DT", CodeCustom = "55201", DocNumber = "0123456" });
            td.Goodys.Add(goody);
            Assert.AreEqual(0, flk.Exec(td).Count);

            // A TD row needs an eight-character post code and a number without spaces. Both errors
            // are reported for row 2, in that order.
            goody.g40.List.Add(new BrokerDataClasses.Transit.DocG40 { PrevDocCod = "TD", CodeCustom = "5520100", DocNumber = "012 345" });
            CollectionAssert.AreEqual(new[] { "Графа 40 (код TD, строка №2) -  Код таможенного поста должен быть 8 знаков", "Графа 40 (код TD, строка №2) -  Номер документа не должен сожержать пробелов" },
                flk.Exec(td).Select(r => r.Description).ToArray());
            goody.g40.List.RemoveAt(1);

            // Until here the facade was null, so the earlier checks ran without measure data.
            AppData.CatalogsFacade = new Catalogs();
            // Feature 4000 lines up with procedure 40 of the fake measures, and an empty sign list
            // gets the general message.
            td.Regime.Feature = "4000";
            FLKResult result = flk.Exec(td).Single();
            Assert.AreEqual("Для товара 1 не заполненны меры нетарифного регулирования.", result.Description);
            // The result is placed in block B.
            Assert.AreEqual(PlaceLocation.BlockB, result.PlaceLocation);
            // X1 does not cover the category b measure A1. Adding A1 after a semicolon satisfies
            // it, and category a measure C1 is not demanded.
            goody.RestrictionSign_lorlavio = "X1";
            Assert.AreEqual("Для товара 1 не заполненны меры нетарифного регулирования  для категории  b", flk.Exec(td).Single().Description);
            goody.RestrictionSign_lorlavio = "X1;A1";
            Assert.AreEqual(0, flk.Exec(td).Count);
            // Feature 5100 matches none of the fake measures, so an empty sign list passes.
            td.Regime.Feature = "5100";
            goody.RestrictionSign_lorlavio = "";
            Assert.AreEqual(0, flk.Exec(td).Count);
        }
    }
}
