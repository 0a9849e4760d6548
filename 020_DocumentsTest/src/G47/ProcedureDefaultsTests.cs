/*
 * Holds MSTest tests that check how a GTD document fills and clears default codes in a goody's g36
 * subsections (Duty, Excise, NDS, Tax) and in g43.CodePlase. They cover changes of
 * Regime.RegimeCode, recalculation through CalcG47Lines, a save and reload through a temporary XML
 * file, and the static rules in ProcedureDefaults. The private helpers build an import document
 * with regime "40", look up regime records, derive the code a record should yield, and build a
 * goody with a duty rate and NDS attached. Each test builds its own GTD, so no state is shared
 * between tests. Many tests read Goodys[0] right after CreateIm40Gtd, so they expect a new
 * document to already hold one goody.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrokerDataClasses;
using BrokerDataClasses.Service;
using BrokerDataClasses.Spr;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using UnitTests;

namespace DocumentsTest.G47
{
    [TestClass]
    public class ProcedureDefaultsTests : BaseDbTest
    {
        /// <summary>
        /// Builds an import document in procedure "40" dated today. The object initializer assigns
        /// in written order, so the date and the AutoCalcG47 flag are already set when the regime
        /// code is assigned last. Pass autoCalcG47 = true in tests that expect g47 lines to be
        /// produced.
        /// </summary>
        private static GTD CreateIm40Gtd(bool autoCalcG47 = false)
        {
            return new GTD(null, null)
            {
                gA = { Date = DateTime.Today },
                AutoCalcG47 = autoCalcG47,
                Regime = { Direction = Direction.Import, RegimeCode = "40" }
            };
        }

        /// <summary>
        /// Returns the import regime record for the given code from the dictionary that
        /// GetDictionary(9) yields, cast to sprRegime. The assert makes a missing record fail the
        /// test here, with a clear message, instead of failing later on a null.
        /// </summary>
        private static sprRegimeRec GetRegimeRec(string code)
        {
            // A missing code reaches the assert below as null; a wrong dictionary type fails the
            // cast with an exception.
            sprRegimeRec rec = ((sprRegime)AppData.Dictionarys.GetDictionary(9)).GetRec(Direction.Import, code);
            Assert.IsNotNull(rec, "В справочнике режимов нет записи ИМ" + code);
            return rec;
        }

        /// <summary>
        /// Gives the code the tests expect in a g36 subsection: the record's preferred code when
        /// its flag is set and the code is not blank, otherwise the fallback. For example, (true,
        /// "ПП", "ОО") gives "ПП", while (true, " ", "ОО") and (false, "ПП", "ОО") both give "ОО".
        /// </summary>
        private static string DictCode(bool exists, string prefCode, string fallback)
        {
            return exists && !string.IsNullOrWhiteSpace(prefCode) ? prefCode : fallback;
        }

        /// <summary>
        /// Builds a RateInfo for the goody with the given ad valorem and specific parts, sign and
        /// payment code, and a tax base of 1. The currency and unit lookups each fall back to the
        /// first dictionary entry, so the method does not depend on particular dictionary contents.
        /// </summary>
        private static RateInfo CreateRate(GTDGoody goody, decimal advalor, decimal specific, byte taxSign, string paymentCode)
        {
            sprCurrency currencies = (sprCurrency)AppData.Dictionarys.GetDictionary(12);
            // The units dictionary is requested for the owning document's date, reached by casting
            // the goody to SaveObject and its MainObject to GTD. The goody must therefore already
            // belong to a GTD before this helper is called.
            sprUnits units = (sprUnits)AppData.Dictionarys.GetDictionary(2, ((GTD)((Sector.Core.SaveObject)goody).MainObject).gA.Date);
            // First() throws if the currency list is empty, so the test then fails with an
            // exception rather than a null ID.
            sprCurrencyRec currency = currencies.GetCurrencyByCode("KZT") ?? currencies.List.Cast<sprCurrencyRec>().First();
            // The unit is tried by code first, then by name, then the first entry is taken; an
            // empty list throws in First().
            sprUnitsRec unit = units.GetUnitByCode("166") ?? units.GetUnitByName("кг") ?? units.List.Cast<sprUnitsRec>().First();
            return new RateInfo(goody)
            {
                TaxAdvalor = advalor,
                TaxSpecific = specific,
                TaxSign = taxSign,
                PaymentCode = paymentCode,
                TaxCurrencyID = currency.ID,
                TaxUnitID = unit.ID,
                TaxBase = 1m
            };
        }

        /// <summary>
        /// Adds a new goody with a commodity code, g45 and g38 values, a sbor method and percent, a
        /// 5 % ad valorem duty under payment code "2010", and an NDS of 20. These are nonzero
        /// rates, so CalcG47Lines has duty and NDS to compute unless the g36 codes stop it.
        /// </summary>
        private static GTDGoody CreateGoodyWithDutyAndNds(GTD gtd)
        {
            // The g33, g45 and g38 fields are set while IsLoaded is false, and the flag is raised
            // after them, before the goody is added to the document.
            GTDGoody goody = new GTDGoody(gtd) { IsLoaded = false };
            goody.g33 = "2203000100";
            goody.g45 = 1000m;
            goody.g38 = 100m;
            goody.IsLoaded = true;
            // The goody joins Goodys before CreateRate runs, because CreateRate reaches the
            // document through the goody to get its date.
            gtd.Goodys.Add(goody);

            goody.SelectedSborMethod = 2;
            goody.SelectedSborPercent = 1m;
            goody.SelectedDuty = CreateRate(goody, 5m, 0m, 0, "2010");
            goody.SelectedNDS = 20m;
            return goody;
        }

        // ------------------------------------------------------------------
        // Смена кода процедуры
        // ------------------------------------------------------------------

        [TestMethod]
        public void Im70_SetsG36AndG43Defaults()
        {
            // Reads Goodys[0], the goody a new document starts with. The Tax code is stored before
            // the switch so the test can show that "70" leaves it as it was.
            GTD gtd = CreateIm40Gtd();
            GTDGoody goody = gtd.Goodys[0];
            string dutyBefore = goody.g36.Tax.Code;

            gtd.Regime.RegimeCode = "70";

            Assert.AreEqual("ZZ", goody.g36.Duty.Code, "ИМ70: пошлина должна быть ZZ");
            Assert.AreEqual("Z", goody.g36.Excise.Code, "ИМ70: акциз должен быть Z");
            Assert.AreEqual("ZZ", goody.g36.NDS.Code, "ИМ70: НДС должен быть ZZ");
            Assert.AreEqual(dutyBefore, goody.g36.Tax.Code, "ИМ70: сбор не должен меняться");
            Assert.AreEqual("7", goody.g43.CodePlase, "ИМ70: гр.43 должна быть 7");
        }

        [TestMethod]
        public void Im70_KeepsTaxAsIs()
        {
            GTD gtd = CreateIm40Gtd();
            GTDGoody goody = gtd.Goodys[0];

            // Going through "94" first and then setting Tax to "ПП" by hand gives a non-default
            // Tax value. The switch to "70" must then keep that value rather than reset it.
            gtd.Regime.RegimeCode = "94";
            goody.g36.Tax.Code = "ПП";
            string tax = goody.g36.Tax.Code;

            Assert.IsFalse(string.IsNullOrEmpty(tax));

            gtd.Regime.RegimeCode = "70";
            Assert.AreEqual(tax, goody.g36.Tax.Code, "ИМ70: подраздел «Сбор» остаётся прежним");
            Assert.AreEqual("ZZ", goody.g36.Duty.Code);
            Assert.AreEqual("7", goody.g43.CodePlase);
        }

        [TestMethod]
        public void Im90_93_94_SetG43Only()
        {
            // A fresh document is built for each code, so each case starts from "40" and no code's
            // result carries over into the next.
            string[] list = { "90", "93", "94" };

            foreach (string code in list)
            {
                GTD gtd = CreateIm40Gtd();
                GTDGoody goody = gtd.Goodys[0];
                sprRegimeRec regimeRec = GetRegimeRec(code);

                gtd.Regime.RegimeCode = code;

                Assert.AreEqual("7", goody.g43.CodePlase, "ИМ" + code + ": гр.43 должна быть 7");
                // The expected duty, excise and NDS codes are derived from the regime record with
                // DictCode, so the test follows whatever the dictionary holds. Only g43 is
                // expected to be the fixed "7".
                Assert.AreEqual(DictCode(regimeRec.Duty, regimeRec.DutyPrefCode, "ОО"), goody.g36.Duty.Code,
                    "ИМ" + code + ": пошлина из справочника режимов");
                Assert.AreEqual(DictCode(regimeRec.Excise, regimeRec.ExcisePrefCode, "О"), goody.g36.Excise.Code,
                    "ИМ" + code + ": акциз из справочника режимов");
                Assert.AreEqual(DictCode(regimeRec.NDS, regimeRec.NDSPrefCode, "ОО"), goody.g36.NDS.Code,
                    "ИМ" + code + ": НДС из справочника режимов");
            }
        }

        [TestMethod]
        public void ProceduresOutsideList_DoNotFillG43()
        {
            // A new "40" document must not have an automatic g43 value.
            Assert.IsTrue(string.IsNullOrEmpty(CreateIm40Gtd().Goodys[0].g43.CodePlase), "ИМ40: гр.43 не заполняется автоматически");

            GTD gtd = CreateIm40Gtd();
            GTDGoody goody = gtd.Goodys[0];

            // Ручная МОС «3» не снимается при переходе в процедуру вне перечня.
            goody.g43.CodePlase = "3";
            // The steps run in sequence on one goody. The manual "3" survives 40 → 60. Entering
            // "70" replaces it with "7". Leaving for "40" then clears that "7", because it was set
            // by the procedure and not by hand.
            gtd.Regime.RegimeCode = "60";
            Assert.AreEqual("3", goody.g43.CodePlase, "ИМ40 → ИМ60: ручной код МОС не трогается");
            gtd.Regime.RegimeCode = "70";
            Assert.AreEqual("7", goody.g43.CodePlase);
            gtd.Regime.RegimeCode = "40";
            Assert.IsTrue(string.IsNullOrEmpty(goody.g43.CodePlase), "ИМ70 → ИМ40: автопроставленная «7» снимается");

            // After the switch back, the duty code is again the value that DictCode derives from
            // the "40" record.
            sprRegimeRec regimeRec = GetRegimeRec("40");
            Assert.AreEqual(DictCode(regimeRec.Duty, regimeRec.DutyPrefCode, "ОО"), goody.g36.Duty.Code,
                "ИМ40: пошлина снова из справочника режимов");
        }

        [TestMethod]
        public void LeavingIm70_ClearsAutoG43()
        {
            GTD gtd = CreateIm40Gtd();
            GTDGoody goody = gtd.Goodys[0];

            gtd.Regime.RegimeCode = "70";
            Assert.AreEqual("7", goody.g43.CodePlase);

            // Besides clearing the automatic "7", the move to "60" must leave Is_g45_clear false.
            gtd.Regime.RegimeCode = "60";
            Assert.IsTrue(string.IsNullOrEmpty(goody.g43.CodePlase),
                "ИМ70 → ИМ60: автопроставленная «7» должна сниматься");
            Assert.IsFalse(goody.Is_g45_clear,
                "ИМ70 → ИМ60: признак очистки гр.45 должен сброситься вместе с «7»");
        }

        [TestMethod]
        public void LeavingIm70_ViaAssign_ClearsAutoG43()
        {
            // Выбор из справочника режимов: Assign вместо прямого присваивания Regime.RegimeCode.
            GTD gtd = CreateIm40Gtd();
            GTDGoody goody = gtd.Goodys[0];

            gtd.Regime.RegimeCode = "70";
            Assert.AreEqual("7", goody.g43.CodePlase);

            // Assign takes a whole regime record rather than a bare code. The assert on RegimeCode
            // confirms the switch happened before g43 is checked.
            gtd.Regime.Assign(GetRegimeRec("40"));
            Assert.AreEqual("40", gtd.Regime.RegimeCode);
            Assert.IsTrue(string.IsNullOrEmpty(goody.g43.CodePlase),
                "Выбор из справочника режимов тоже снимает автопроставленную «7»");
        }

        [TestMethod]
        public void LeavingIm70_KeepsManualG43()
        {
            GTD gtd = CreateIm40Gtd();
            GTDGoody goody = gtd.Goodys[0];

            gtd.Regime.RegimeCode = "70";
            // Overwriting the automatic "7" with "1" makes the value manual, so leaving "70" for
            // "60" must keep it.
            goody.g43.CodePlase = "1"; // пользователь перезаписал вручную

            gtd.Regime.RegimeCode = "60";
            Assert.AreEqual("1", goody.g43.CodePlase, "Ручной код МОС при уходе с ИМ70 не трогается");
        }

        [TestMethod]
        public void Im40ToIm60_KeepsManualSeven()
        {
            GTD gtd = CreateIm40Gtd();
            GTDGoody goody = gtd.Goodys[0];

            // «7», поставленная вручную вне перечня, должна сохраниться при смене ИМ40 → ИМ60.
            goody.g43.CodePlase = "7";
            // The "7" was typed by hand while in "40". Since "40" is not one of the procedures
            // that set "7", the move to "60" must not clear it.
            gtd.Regime.RegimeCode = "60";

            Assert.AreEqual("7", goody.g43.CodePlase,
                "«7», поставленная вручную вне перечня, при смене ИМ40 → ИМ60 не снимается");
        }

        [TestMethod]
        public void Im70ToIm90_KeepsSeven()
        {
            GTD gtd = CreateIm40Gtd();
            GTDGoody goody = gtd.Goodys[0];

            // "70" and "90" are both procedures that set g43 to "7", so a move between them keeps
            // the value.
            gtd.Regime.RegimeCode = "70";

            gtd.Regime.RegimeCode = "90";
            Assert.AreEqual("7", goody.g43.CodePlase, "Переход внутри перечня сохраняет «7»");
        }

        [TestMethod]
        public void ManualG43PersistsUntilProcedureChange()
        {
            GTD gtd = CreateIm40Gtd();
            GTDGoody goody = gtd.Goodys[0];

            gtd.Regime.RegimeCode = "70";
            Assert.AreEqual("7", goody.g43.CodePlase);

            // Пользователь перезаписал код МОС; CalcG47Lines не должен его затереть.
            goody.g43.CodePlase = "1";
            // A recalculation with true must not touch the manual "1". Only the later change of
            // procedure puts "7" back, even though "90" is in the same group as "70".
            goody.CalcG47Lines(true);
            Assert.AreEqual("1", goody.g43.CodePlase, "Ручное значение гр.43 сохраняется при пересчёте гр.47");

            // После смены процедуры значение проставляется заново.
            gtd.Regime.RegimeCode = "90";
            Assert.AreEqual("7", goody.g43.CodePlase, "Смена процедуры проставляет гр.43 заново");
        }

        [TestMethod]
        public void ManualG36PersistsUntilProcedureChange()
        {
            GTD gtd = CreateIm40Gtd();
            GTDGoody goody = gtd.Goodys[0];

            gtd.Regime.RegimeCode = "70";
            Assert.AreEqual("ZZ", goody.g36.Duty.Code);

            // Пользователь перезаписал код пошлины.
            goody.g36.Duty.Code = "ОО";
            Assert.AreEqual("ОО", goody.g36.Duty.Code, "Ручное значение гр.36 принимается");

            // После смены процедуры на ИМ70 код снова становится ZZ.
            gtd.Regime.RegimeCode = "90";
            gtd.Regime.RegimeCode = "70";
            Assert.AreEqual("ZZ", goody.g36.Duty.Code, "Смена процедуры на ИМ70 проставляет гр.36 заново");
        }

        // ------------------------------------------------------------------
        // Пересчёт гр.47
        // ------------------------------------------------------------------

        [TestMethod]
        public void Im70_DutyZZ_SurvivesCalcG47Lines()
        {
            // Switching to "70" before adding the goody means the new goody takes its defaults
            // from the current procedure when it is created. The goody from
            // CreateGoodyWithDutyAndNds is a second one, after Goodys[0].
            GTD gtd = CreateIm40Gtd(autoCalcG47: true);
            gtd.Regime.RegimeCode = "70";

            GTDGoody goody = CreateGoodyWithDutyAndNds(gtd);

            Assert.AreEqual("ZZ", goody.g36.Duty.Code, "Новый товар в ИМ70 получает ZZ из конструктора");
            Assert.AreEqual("7", goody.g43.CodePlase, "Новый товар в ИМ70 получает гр.43 = 7 из конструктора");

            // The goody has nonzero duty and NDS rates, yet the "ZZ"/"Z"/"ZZ" codes must survive a
            // recalculation.
            goody.CalcG47Lines(true);

            Assert.AreEqual("ZZ", goody.g36.Duty.Code, "ИМ70: пошлина ZZ не должна откатываться при пересчёте гр.47");
            Assert.AreEqual("ZZ", goody.g36.NDS.Code, "ИМ70: НДС ZZ не должен откатываться при пересчёте гр.47");
            Assert.AreEqual("Z", goody.g36.Excise.Code, "ИМ70: акциз Z не должен откатываться при пересчёте гр.47");
        }

        [TestMethod]
        public void Im70_ZZCodes_G47HasOnlySbor()
        {
            GTD gtd = CreateIm40Gtd(autoCalcG47: true);
            gtd.Regime.RegimeCode = "70";

            GTDGoody goody = CreateGoodyWithDutyAndNds(gtd);
            goody.CalcG47Lines(true);

            // Сбор исчисляется; пошлина и НДС с признаком ZZ — нет.
            Assert.IsTrue(goody.g47.List.Any(i => i.PaymentType == PaymentType.Sbor), "ИМ70: сбор исчисляется");
            // Any combined with All checks that only Sbor lines remain: All alone would also pass
            // on an empty list.
            Assert.IsTrue(goody.g47.List.All(i => i.PaymentType == PaymentType.Sbor),
                "ИМ70 с ZZ/Z/ZZ: в гр.47 только сбор, без пошлины и НДС");
        }

        [TestMethod]
        public void Im70_ManualDutyCode_ReturnsDutyLine()
        {
            GTD gtd = CreateIm40Gtd(autoCalcG47: true);
            gtd.Regime.RegimeCode = "70";
            GTDGoody goody = CreateGoodyWithDutyAndNds(gtd);

            // Ручной код в подразделе «Пошлина»: исчисление возобновляется, строка пошлины появляется.
            goody.g36.Duty.Code = "ОО";
            goody.CalcG47Lines(true);

            Assert.AreEqual("ОО", goody.g36.Duty.Code, "Ручной код пошлины не перетирается пересчётом");
            Assert.IsTrue(goody.g47.List.Any(i => i.PaymentType == PaymentType.Duty),
                "ИМ70 с ручным кодом пошлины: пошлина исчисляется");
            Assert.IsFalse(goody.g47.List.Any(i => i.PaymentType == PaymentType.NDS),
                "НДС с ZZ по-прежнему не исчисляется");
        }

        // ------------------------------------------------------------------
        // Открытие документа из файла
        // ------------------------------------------------------------------

        [TestMethod]
        public void Im70_AfterFileLoad_OverridesSavedCodes()
        {
            GTD gtd = CreateIm40Gtd(autoCalcG47: true);
            gtd.Regime.RegimeCode = "70";
            GTDGoody goody = CreateGoodyWithDutyAndNds(gtd);

            // Имитируем сохранённый ранее документ: подразделы гр.36 со «старыми» кодами.
            goody.g36.Duty.Code = "ПП";
            goody.g36.Excise.Code = "П";
            goody.g36.NDS.Code = "ПП";
            string taxBefore = goody.g36.Tax.Code;
            // The position of the goody is stored because the saved document also holds Goodys[0].
            // The reloaded copy is then found at the same index.
            int goodyIndex = gtd.Goodys.IndexOf(goody);

            // A GUID in the file name keeps runs from clashing in the shared temp folder, and the
            // finally block deletes the file whether the asserts pass or fail.
            string path = System.IO.Path.Combine(System.IO.Path.GetTempPath(),
                "procedure_defaults_" + Guid.NewGuid().ToString("N") + ".xd3");
            try
            {
                gtd.SaveToFile(path, Sector.Core.FileType.XML);

                // Сама по себе загрузка коды не меняет.
                GTD loaded = new GTD(null, null);
                // Loading alone keeps the saved "ПП". The defaults are applied only by the
                // separate SetIm70PreferencyAfterFileLoad call that follows.
                loaded.LoadFromFile(path);
                GTDGoody loadedGoody = loaded.Goodys[goodyIndex];
                Assert.AreEqual("ПП", loadedGoody.g36.Duty.Code, "Сама загрузка коды не меняет");

                // Обработка после открытия документа из файла ставит их независимо от ранее сохранённых значений.
                loaded.SetIm70PreferencyAfterFileLoad();

                Assert.AreEqual("ZZ", loadedGoody.g36.Duty.Code);
                Assert.AreEqual("Z", loadedGoody.g36.Excise.Code);
                Assert.AreEqual("ZZ", loadedGoody.g36.NDS.Code);
                Assert.AreEqual(taxBefore, loadedGoody.g36.Tax.Code, "Сбор не меняется");
                // Any shows that the call itself recalculated g47, and All shows that only Sbor
                // lines came out of it.
                Assert.IsTrue(loadedGoody.g47.List.Any(), "гр.47 пересчитана");
                Assert.IsTrue(loadedGoody.g47.List.All(i => i.PaymentType == PaymentType.Sbor),
                    "После открытия ИМ70 из файла в гр.47 только сбор");
            }
            finally
            {
                if (System.IO.File.Exists(path))
                    System.IO.File.Delete(path);
            }
        }

        [TestMethod]
        public void Im40_AfterFileLoad_KeepsCodes()
        {
            // Вне ИМ70 обработка после открытия из файла коды не трогает.
            GTD gtd = CreateIm40Gtd();
            GTDGoody goody = gtd.Goodys[0];
            goody.g36.Duty.Code = "ПП";

            // Called on an in-memory "40" document with no save or reload: outside "70" the call
            // leaves the manual duty code alone.
            gtd.SetIm70PreferencyAfterFileLoad();

            Assert.AreEqual("ПП", goody.g36.Duty.Code, "Вне ИМ70 коды гр.36 при открытии из файла не трогаются");
        }

        [TestMethod]
        public void Im40_DutyZZ_IsRestoredByCalcG47Lines()
        {
            // Вне ИМ70 код «ZZ» при ненулевой ставке заменяется кодом из
            // справочника режимов выбранной процедуры.
            GTD gtd = CreateIm40Gtd(autoCalcG47: true);
            GTDGoody goody = CreateGoodyWithDutyAndNds(gtd);
            sprRegimeRec regimeRec = GetRegimeRec("40");

            goody.g36.Duty.Code = "ZZ";
            goody.CalcG47Lines(true);

            // true is passed instead of regimeRec.Duty, so the expected code is the record's
            // DutyPrefCode whenever it is not blank, and "ОО" otherwise. The 5 % duty rate from
            // the helper is what makes the rate nonzero here.
            Assert.AreEqual(DictCode(true, regimeRec.DutyPrefCode, "ОО"), goody.g36.Duty.Code,
                "ИМ40: ZZ при ненулевой ставке восстанавливается в код справочника режимов");
        }

        [TestMethod]
        public void NewGoodyInIm70_GetsDefaults()
        {
            GTD gtd = CreateIm40Gtd();
            gtd.Regime.RegimeCode = "70";

            // The goody is built with the plain constructor after the document is already in "70",
            // so its defaults must come from that step.
            GTDGoody goody = new GTDGoody(gtd);
            gtd.Goodys.Add(goody);

            Assert.AreEqual("ZZ", goody.g36.Duty.Code);
            Assert.AreEqual("Z", goody.g36.Excise.Code);
            Assert.AreEqual("ZZ", goody.g36.NDS.Code);
            Assert.IsFalse(string.IsNullOrEmpty(goody.g36.Tax.Code), "У нового товара сбор заполнен из справочника");
            Assert.AreEqual("7", goody.g43.CodePlase);
        }

        [TestMethod]
        public void NewGoodyInIm40_HasNoG43Default()
        {
            GTD gtd = CreateIm40Gtd();

            GTDGoody goody = new GTDGoody(gtd);
            gtd.Goodys.Add(goody);

            Assert.IsTrue(string.IsNullOrEmpty(goody.g43.CodePlase), "ИМ40: у нового товара гр.43 пустая");
        }

        // ------------------------------------------------------------------
        // Загрузка документа ИМ70 из файла
        // ------------------------------------------------------------------

        [TestMethod]
        public void LoadingIm70DocumentDoesNotInjectG43()
        {
            // Открытие сохранённого документа ИМ70 не должно подменять сохранённые в нём значения.
            GTD gtd = CreateIm40Gtd();
            gtd.Regime.RegimeCode = "70";
            GTDGoody goody = gtd.Goodys[0];
            Assert.AreEqual("7", goody.g43.CodePlase);

            // Эмулируем исторический документ: гр.43 пуста, а гр.36 — с устаревшими кодами.
            goody.g43.CodePlase = "";
            goody.g36.Duty.Code = "ПП";

            string path = System.IO.Path.Combine(System.IO.Path.GetTempPath(),
                "procedure_defaults_" + Guid.NewGuid().ToString("N") + ".xd3");
            try
            {
                gtd.SaveToFile(path, Sector.Core.FileType.XML);

                GTD loaded = new GTD(null, null);
                loaded.LoadFromFile(path);
                // The regime must survive the round trip, so the empty g43 seen after loading
                // shows that loading adds nothing, not that the procedure was lost.
                Assert.AreEqual("70", loaded.Regime.RegimeCode);
                Assert.IsTrue(string.IsNullOrEmpty(loaded.Goodys[0].g43.CodePlase),
                    "Загрузка ИМ70-документа не должна сама заполнять гр.43");
                Assert.AreEqual("ПП", loaded.Goodys[0].g36.Duty.Code,
                    "Загрузка не должна перетирать сохранённые коды гр.36");
            }
            finally
            {
                if (System.IO.File.Exists(path))
                    System.IO.File.Delete(path);
            }
        }

        // ------------------------------------------------------------------
        // ProcedureDefaults helper
        // ------------------------------------------------------------------

        [TestMethod]
        public void ProcedureDefaults_Helper_Rules()
        {
            // The default "7" is returned only for import with "70", "90", "93" or "94". Export,
            // another code, or a null code gives null.
            Assert.AreEqual("7", ProcedureDefaults.G43CodePlaceDefault(Direction.Import, "70"));
            Assert.AreEqual("7", ProcedureDefaults.G43CodePlaceDefault(Direction.Import, "90"));
            Assert.AreEqual("7", ProcedureDefaults.G43CodePlaceDefault(Direction.Import, "93"));
            Assert.AreEqual("7", ProcedureDefaults.G43CodePlaceDefault(Direction.Import, "94"));

            Assert.IsNull(ProcedureDefaults.G43CodePlaceDefault(Direction.Import, "40"));
            Assert.IsNull(ProcedureDefaults.G43CodePlaceDefault(Direction.Export, "70"));
            Assert.IsNull(ProcedureDefaults.G43CodePlaceDefault(Direction.Import, null));

            // ИМ70 — ZZ/Z/ZZ, прочие процедуры — код из справочника режимов или код по умолчанию
            Assert.AreEqual("ZZ", ProcedureDefaults.DutyPrefCode(Direction.Import, "70", "ПП"));
            Assert.AreEqual("Z", ProcedureDefaults.ExcisePrefCode(Direction.Import, "70", "П"));
            Assert.AreEqual("ZZ", ProcedureDefaults.NdsPrefCode(Direction.Import, "70", "ПП"));

            Assert.AreEqual("ПП", ProcedureDefaults.DutyPrefCode(Direction.Import, "90", "ПП"));
            Assert.AreEqual("ОО", ProcedureDefaults.DutyPrefCode(Direction.Import, "40", " "));
            Assert.AreEqual("О", ProcedureDefaults.ExcisePrefCode(Direction.Import, "40", null));
            Assert.AreEqual("ОО", ProcedureDefaults.NdsPrefCode(Direction.Export, "70", null));

            // Признаки ZZ/Z распознаются только для импорта в ИМ70
            Assert.IsTrue(ProcedureDefaults.IsDutyNotCalculated(Direction.Import, "70", "ZZ"));
            Assert.IsFalse(ProcedureDefaults.IsDutyNotCalculated(Direction.Import, "70", "ОО"),
                "ручной код возвращает расчёт");
            Assert.IsFalse(ProcedureDefaults.IsDutyNotCalculated(Direction.Import, "40", "ZZ"));
            Assert.IsTrue(ProcedureDefaults.IsExciseNotCalculated(Direction.Import, "70", "Z"));
            Assert.IsFalse(ProcedureDefaults.IsExciseNotCalculated(Direction.Export, "70", "Z"));
            Assert.IsTrue(ProcedureDefaults.IsNdsNotCalculated(Direction.Import, "70", "ZZ"));
            Assert.IsFalse(ProcedureDefaults.IsNdsNotCalculated(Direction.Import, "90", "ZZ"));

            // Снятие автопроставленной «7» при уходе из перечня
            Assert.IsTrue(ProcedureDefaults.ShouldClearAutoG43(Direction.Import, "70", Direction.Import, "60", "7"));
            Assert.IsTrue(ProcedureDefaults.ShouldClearAutoG43(Direction.Import, "94", Direction.Import, "40", "7"));
            Assert.IsFalse(ProcedureDefaults.ShouldClearAutoG43(Direction.Import, "70", Direction.Import, "90", "7"),
                "внутри перечня не снимать");
            Assert.IsFalse(ProcedureDefaults.ShouldClearAutoG43(Direction.Import, "70", Direction.Import, "60", "1"),
                "ручной код не трогать");
            Assert.IsFalse(ProcedureDefaults.ShouldClearAutoG43(Direction.Import, "40", Direction.Import, "60", "7"),
                "ручная 7 вне перечня не трогать");
            Assert.IsFalse(ProcedureDefaults.ShouldClearAutoG43(Direction.Import, null, Direction.Import, "40", "7"),
                "без предыдущей процедуры не трогать");
        }
    }
}
