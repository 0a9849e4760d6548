/*
 * Checks the reference dictionaries against in-memory data. A Provider is put into the static
 * BaseDictSettings.DataProvider, the dictionary is built, and the setting is cleared in a finally
 * block. The list test loads every dictionary with every table empty and checks only IDs and
 * types. The look-up tests query each dictionary after its provider is gone, so they rely on the
 * records having been read while it was being constructed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using BaseDict;
using BrokerDataClasses;
using BrokerDataClasses.Spr;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Sector.Core;

namespace Tests
{
    /// <summary>
    /// The dictionaries 019_SprEditor opens through AppData.Dictionarys, filled through the legacy
    /// data provider instead of SQL Server.
    /// </summary>
    [TestClass]
    public class SprEditorTests
    {
        /// <summary>
        /// The dictionaries are BaseDictionary objects, which hold a WPF window: they load only
        /// where PresentationFramework exists (not under Mono).
        /// </summary>
        [TestInitialize]
        public void NeedsWpf()
        {
            // Mono.Runtime is a type that only the Mono runtime defines, so a non-null result
            // means the tests run under Mono.
            if (Type.GetType("Mono.Runtime") != null)
            {
                // As the TestInitialize, this runs before each test, and Inconclusive stops the
                // test without counting it as failed.
                Assert.Inconclusive("PresentationFramework недоступен под Mono");
            }
        }

        /// <summary>
        /// Serves every table: the listed ones with their records, the rest empty.
        /// </summary>
        private class Provider : ILegacyDataProvider
        {
            /// <summary>
            /// Maps a table name to the records GetData returns for it; Create&lt;T&gt; fills one
            /// entry.
            /// </summary>
            public Dictionary<string, IEnumerable> Tables = new Dictionary<string, IEnumerable>();

            public bool CanHandle(string table)
            {
                return true;
            }

            public IEnumerable GetData(string table)
            {
                // A table that is not listed gives an empty array rather than null.
                return Tables.TryGetValue(table, out IEnumerable data) ? data : new object[0];
            }
        }

        /// <summary>
        /// The provider exists only while new T() runs; the finally clears the static setting even
        /// when the constructor throws, so it does not carry over to the next test.
        /// </summary>
        private static T Create<T>(string table, params object[] records) where T : BaseDictionary, new()
        {
            Provider provider = new Provider();
            provider.Tables[table] = records;
            BaseDictSettings.DataProvider = provider;
            try
            {
                return new T();
            }
            finally
            {
                BaseDictSettings.DataProvider = null;
            }
        }

        [TestMethod]
        public void DictionarysFindsEveryDictionaryTheEditorLists()
        {
            // With an empty Provider every table is empty, which is enough because only IDs and
            // types are checked.
            BaseDictSettings.DataProvider = new Provider();
            try
            {
                AppData.Dictionarys = new DictionaryList();
                AppData.Dictionarys.Load(typeof(AppData).Assembly, null);
                // The dictionaries of sprCountry's assembly load into a list of their own, which
                // is then appended to AppData.Dictionarys.
                DictionaryList countries = new DictionaryList();
                countries.Load(typeof(sprCountry).Assembly, null);
                AppData.Dictionarys.AddRange(countries);
            }
            finally
            {
                BaseDictSettings.DataProvider = null;
            }

            // Every DictionarysID value except sprClassification_Signs must come back as a
            // dictionary whose ID equals that value; the value's name is the failure message.
            foreach (DictionarysID id in Enum.GetValues(typeof(DictionarysID)))
            {
                if (id == DictionarysID.sprClassification_Signs)
                    continue;
                Assert.AreEqual((int)id, AppData.Dictionarys.GetDictionary((int)id).ID, id.ToString());
            }
            // The numbers and the name that the pages open (box 7, 24, 37, 43, 52, B, packing, identity documents...).
            foreach (int id in new[] { 5, 8, 10, 23, 27, 38, 39, 41, 45, 47, 55, 56, 57, 69, 73, 74 }
                .Concat(Enum.GetValues(typeof(BrokerDataClasses.Classifire.TypeGD)).Cast<int>()))
            {
                // The listed numbers and every TypeGD value, cast to int, must resolve in the same
                // way.
                Assert.AreEqual(id, AppData.Dictionarys.GetDictionary(id).ID, id.ToString());
            }
            // Look-up works by name as well as by number; these three asserts check the class
            // returned, not just the ID.
            Assert.IsInstanceOfType(AppData.Dictionarys.GetDictionary("PackingViews"), typeof(sprPackageTypes));
            Assert.IsInstanceOfType(AppData.Dictionarys.GetDictionary((int)DictionarysID.sprLand), typeof(sprCountry));
            Assert.IsInstanceOfType(AppData.Dictionarys.GetDictionary((int)DictionarysID.sprAbsizedTypes), typeof(sprUnits));

            // The editor's participants branch: the mode follows the last Begin/End call.
            sprParticipantsVED ved = (sprParticipantsVED)AppData.Dictionarys.GetDictionary((int)DictionarysID.sprParticipantsVED);
            ved.BeginRussian();
            Assert.IsTrue(ved.IsRussian());
            ved.EndRussian();
            // A second EndRussian after a single BeginRussian still leaves the mode off.
            ved.EndRussian();
            Assert.IsFalse(ved.IsRussian());

            Assert.IsFalse(AppData.Dictionarys.ExistDictionary(126));
            // ThrowsException passes only for exactly System.Exception, not for a subclass.
            Assert.ThrowsException<Exception>(() => AppData.Dictionarys.GetDictionary(126));
        }

        [TestMethod]
        public void UnitsLoadFromTheirColumnsAndAreFoundByCodeOrName()
        {
            DataTable table = new DataTable();
            // The columns are named as sprUnitsRec's properties; the litre row has an end date and
            // the kilogram row has none (DBNull).
            table.Columns.Add("ID", typeof(Guid));
            table.Columns.Add("Code", typeof(string));
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("ShortName", typeof(string));
            table.Columns.Add("BeginDate", typeof(DateTime));
            table.Columns.Add("EndDate", typeof(DateTime));
            table.Rows.Add(Guid.NewGuid(), "166", "Килограмм", "кг", new DateTime(2010, 1, 1), DBNull.Value);
            table.Rows.Add(Guid.NewGuid(), "112", "Литр", "л", new DateTime(2010, 1, 1), new DateTime(2020, 12, 31));
            List<sprUnitsRec> records = new List<sprUnitsRec>();
            // Only properties marked with NeedSaveAttribute, inherited marks included, are passed
            // to Load as the columns to read.
            List<PropertyInfo> columns = typeof(sprUnitsRec).GetProperties().Where(p => p.IsDefined(typeof(NeedSaveAttribute), true)).ToList();
            using (IDataReader reader = table.CreateDataReader())
            {
                while (reader.Read())
                {
                    sprUnitsRec rec = new sprUnitsRec();
                    rec.Load(reader, columns);
                    records.Add(rec);
                }
            }
            // A DBNull cell loads as null.
            Assert.IsNull(records[0].EndDate);

            sprUnits units = Create<sprUnits>("Units", records.ToArray());
            // Code look-up trims the argument, so " 166 " finds 166.
            Assert.AreEqual("Килограмм", units.GetUnitByCode(" 166 ").Name);
            // Name look-up ignores case and matches the short name (кг) as well as the full name
            // (Литр).
            Assert.AreEqual("166", units.GetUnitByName("КГ").Code);
            Assert.AreEqual("112", units.GetUnitByName("литр").Code);
            // A null code and a blank name give null rather than throwing.
            Assert.IsNull(units.GetUnitByCode(null));
            Assert.IsNull(units.GetUnitByName(" "));

            // On a date after its end the litre drops out of the list and the look-ups.
            units.Parameters = new object[] { new DateTime(2024, 5, 1) };
            Assert.AreEqual(1, units.List.Count);
            Assert.IsNull(units.GetUnitByCode("112"));
            // Setting Parameters again refilters the list: a date inside the litre's range makes
            // it findable again.
            units.Parameters = new object[] { new DateTime(2015, 5, 1) };
            Assert.AreEqual("Литр", units.GetUnitByCode("112").Name);
        }

        [TestMethod]
        public void ClassifierCodeLookupTrimsButKeepsCase()
        {
            // The second code is stored with a trailing space and still matches " 42G1", so both
            // sides are trimmed; "22g1" misses because case counts.
            sprContainerTypes types = Create<sprContainerTypes>("ContainerTypes",
                new sprContainerTypesRec { Code = "22G1", Name = "Контейнер 20 футов" },
                new sprContainerTypesRec { Code = "42G1 ", Name = "Контейнер 40 футов" });
            Assert.AreEqual("Контейнер 40 футов", types.GetByCode(" 42G1").Name);
            Assert.IsNull(types.GetByCode("22g1"));
            Assert.IsNull(types.GetByCode(null));
            Assert.AreEqual(2, types.GetAll().Count);

            sprTransportMarks marks = Create<sprTransportMarks>("TransportMarks",
                new sprTransportMarksRec { Code = "001", Name = "MAN" });
            Assert.AreEqual("MAN", marks.GetMarkCodeByCode("001").Name);
            // Transport marks compare codes exactly, so a leading space gives null, unlike
            // container types.
            Assert.IsNull(marks.GetMarkCodeByCode(" 001"));
        }

        [TestMethod]
        public void RegimeRecordFoundByDirectionAndCode()
        {
            sprRegime regime = Create<sprRegime>("Regime",
                new sprRegimeRec { Direction = 1, Code = "40", Name = "Выпуск для внутреннего потребления", Excise = true },
                new sprRegimeRec { Direction = 2, Code = "10", Name = "Экспорт" });
            // Direction 1 reads as Import and shows as ИМ; the code "40 " is trimmed before
            // matching.
            Assert.AreEqual("ИМ", regime.GetRec(Direction.Import, "40 ").Dir);
            // Direction is part of the key, so code 40 is not found for Export.
            Assert.IsNull(regime.GetRec(Direction.Export, "40"));
            Assert.IsTrue(regime.ExciseExists(Direction.Import, "40"));
            Assert.IsFalse(regime.ExciseExists(Direction.Export, "10"));
            Assert.IsFalse(regime.ExciseExists(Direction.Import, "99"));
        }

        [TestMethod]
        public void FilialsFollowTheParticipantAndLanguage()
        {
            // Participant 10 has filial 1 twice, the second with Lang = 1 and an English name;
            // participant 20 has one filial.
            sprFilials filials = Create<sprFilials>("Filials",
                new sprFilialRec { ID = 1, OrgID = 10, Name = "Филиал А" },
                new sprFilialRec { ID = 1, OrgID = 10, Name = "Branch A", Lang = 1 },
                new sprFilialRec { ID = 2, OrgID = 10, Name = "Филиал Б" },
                new sprFilialRec { ID = 3, OrgID = 20, Name = "Филиал В" });
            DictionaryList list = new DictionaryList { filials };

            // Asking for dictionary 21 with the arguments 1 and 10 refilters the same object's
            // List: only participant 10 remains, with the Lang 1 record in place of filial 1's
            // other record.
            list.GetDictionary(21, 1, 10);
            CollectionAssert.AreEqual(new[] { "Branch A", "Филиал Б" }, filials.List.Cast<sprFilialRec>().Select(r => r.Name).ToArray());
            // With 570 and 20 only participant 20's filial remains, while FullList keeps all four
            // records throughout.
            list.GetDictionary(21, 570, 20);
            CollectionAssert.AreEqual(new[] { "Филиал В" }, filials.List.Cast<sprFilialRec>().Select(r => r.Name).ToArray());
            Assert.AreEqual(4, filials.FullList.Count);
            // With no arguments, List holds three of the four records.
            list.GetDictionary(21);
            Assert.AreEqual(3, filials.List.Count);
        }

        [TestMethod]
        public void ParticipantAndDeclarantLookups()
        {
            sprParticipantsVEDRec first = new sprParticipantsVEDRec { ID = 1, Name = "ТОО А", BIN = "123456789012" };
            sprParticipantsVED ved = Create<sprParticipantsVED>("ParticipantsVED", first,
                new sprParticipantsVEDRec { ID = 2, Name = "ТОО Б", BIN = "123456789012" });
            // Two participants share the BIN, and the first record, as the same object, is
            // returned.
            Assert.AreSame(first, ved.GetParticipantByBIN("123456789012"));
            Assert.AreEqual("123456789012", first.ITN.BIN);
            Assert.IsNull(ved.GetParticipantByBIN(""));
            Assert.IsNull(ved.GetParticipantByBIN("000"));

            sprDeclarantG54 g54 = Create<sprDeclarantG54>("DeclarantG54",
                new sprDeclarantG54Rec { SurName = "Иванов", Name = "Иван", Post = "декларант" });
            // Find matches on surname, name and post; an empty SecondName against an unset one,
            // plus an extra IIN, still match.
            Assert.IsTrue(g54.Find(new sprDeclarantG54Rec { SurName = "Иванов", Name = "Иван", SecondName = "", Post = "декларант", IIN = "1" }));
            // Without Post (and SecondName) the probe is not found.
            Assert.IsFalse(g54.Find(new sprDeclarantG54Rec { SurName = "Иванов", Name = "Иван" }));
        }
    }
}
