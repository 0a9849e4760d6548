/*
 * Tests the country dictionary's code lookup and the window and edit-dialog types that the
 * application's dictionaries declare. Each test installs an in-memory ILegacyDataProvider in the
 * static BaseDictSettings.DataProvider before building dictionaries, so tables come from fake
 * records rather than a database. A finally block sets the provider back to null so it does not
 * leak into other tests. The test initializer runs before each test and marks it inconclusive
 * under Mono.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using BaseDict;
using BrokerDataClasses;
using BrokerDataClasses.Spr;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Sector.Core;

namespace Tests
{
    [TestClass]
    public class DiscionaryTests
    {
        /// <summary>
        /// sprCountry is a BaseDictionary, which holds a WPF window: it loads only where
        /// PresentationFramework exists (not under Mono).
        /// </summary>
        [TestInitialize]
        public void NeedsWpf()
        {
            // Type.GetType finds Mono.Runtime only when running on Mono, so a non-null result
            // stops the test as inconclusive rather than failed.
            if (Type.GetType("Mono.Runtime") != null)
            {
                Assert.Inconclusive("PresentationFramework недоступен под Mono");
            }
        }

        /// <summary>
        /// Serves three country records for the Country table only. The third record's Code equals
        /// the first record's CodeLat2, which lets the test check which match wins.
        /// </summary>
        private class CountryProvider : ILegacyDataProvider
        {
            public bool CanHandle(string table)
            {
                return table == "Country";
            }

            public IEnumerable GetData(string table)
            {
                // The second record's CodeLat has spaces on both sides, and the test still expects
                // "kz" to find it, so stored Latin codes are matched trimmed and regardless of
                // case.
                return new[]
                {
                    new sprCountryRec { Code = "643", Name = "Россия", CodeLat = "RU", CodeLat2 = "RUS" },
                    new sprCountryRec { Code = "398", Name = "Казахстан", CodeLat = " KZ ", CodeLat2 = "KAZ" },
                    new sprCountryRec { Code = "RUS", Name = "Код как латинский" }
                };
            }
        }

        /// <summary>
        /// The asserts run after the provider is already null, so they rely on sprCountry reading
        /// its records while it is constructed. The finally restores null even if the constructor
        /// throws.
        /// </summary>
        private static sprCountry Countries()
        {
            BaseDictSettings.DataProvider = new CountryProvider();
            try
            {
                return new sprCountry();
            }
            finally
            {
                BaseDictSettings.DataProvider = null;
            }
        }

        [TestMethod]
        public void GetCountryByCodeMatchesCodeOrLatinCodes()
        {
            sprCountry countries = Countries();
            Assert.AreEqual("643", countries.GetCountryByCode("643").Code);
            // " ru " finds record 643 through its CodeLat "RU", so the query's spaces and case do
            // not matter for Latin codes.
            Assert.AreEqual("643", countries.GetCountryByCode(" ru ").Code);
            Assert.AreEqual("398", countries.GetCountryByCode("kz").Code);
            // "Kaz" matches the second record's CodeLat2 "KAZ" regardless of case.
            Assert.AreEqual("398", countries.GetCountryByCode("Kaz").Code);
            // The Latin code of an earlier record wins over an exact Code further down.
            Assert.AreEqual("643", countries.GetCountryByCode("RUS").Code);
            // The numeric Code gets none of the trimming applied to Latin codes, so a leading
            // space finds nothing.
            Assert.IsNull(countries.GetCountryByCode(" 643"));
            Assert.IsNull(countries.GetCountryByCode("XX"));
            // A null code returns null rather than throwing.
            Assert.IsNull(countries.GetCountryByCode(null));
        }

        /// <summary>
        /// Serves every dictionary table empty, in place of SQL Server.
        /// </summary>
        private class EmptyTables : ILegacyDataProvider
        {
            /// <summary>
            /// Accepts every table name, so each dictionary in the list loads from this provider
            /// and gets no records.
            /// </summary>
            public bool CanHandle(string table)
            {
                return true;
            }

            public IEnumerable GetData(string table)
            {
                return new object[0];
            }
        }

        /// <summary>
        /// Loaded as Broker loads them (AppData.Dictionarys, dialogs from Broker), the dictionaries
        /// name their own window and edit dialog; each is found in Broker and takes what opens it:
        /// the window its dictionary (NewWindow), the edit dialog a record (the edit panel).
        /// </summary>
        [TestMethod]
        public void DictionariesOpenTheirOwnWindowsAndEditDialogsFromBroker()
        {
            DictionaryList dictionarys;
            BaseDictSettings.DataProvider = new EmptyTables();
            try
            {
                // Nulling first means the read below returns a list obtained while EmptyTables is
                // installed. The finally nulls it again so later tests do not get this instance.
                AppData.Dictionarys = null;
                dictionarys = AppData.Dictionarys;
            }
            finally
            {
                BaseDictSettings.DataProvider = null;
                AppData.Dictionarys = null;
            }

            // Maps each dictionary class name to "Window/EditDialog", leaving a side empty where
            // that type is null. For example, sprPreferency with no window gives "/DlgPreferency".
            Dictionary<string, string> named = new Dictionary<string, string>();
            foreach (BaseDictionary dict in dictionarys)
            {
                Type window = dict.WindowType;
                Type editDlg = dict.TypeEditDlg;
                // Dictionaries with neither type are skipped, so the expected table lists only
                // those that open something.
                if (window == null && editDlg == null)
                    continue;
                named[dict.GetType().Name] = window?.Name + "/" + editDlg?.Name;
                if (window != null)
                {
                    // The dictionary's name is the failure message, so a failing assert shows
                    // which dictionary declared a type from another assembly.
                    Assert.AreEqual("Broker", window.Assembly.GetName().Name, dict.Name);
                    Assert.IsTrue(typeof(BaseDictWindow).IsAssignableFrom(window), window.Name);
                    // A window needs a one-argument constructor whose parameter type accepts this
                    // dictionary's type, since it is created from the dictionary it shows.
                    Assert.IsTrue(window.GetConstructors().Any(c => c.GetParameters().Length == 1
                        && c.GetParameters()[0].ParameterType.IsAssignableFrom(dict.GetType())), window.Name);
                }
                if (editDlg != null)
                {
                    Assert.AreEqual("Broker", editDlg.Assembly.GetName().Name, dict.Name);
                    Assert.IsTrue(typeof(Window).IsAssignableFrom(editDlg), editDlg.Name);
                    // An edit dialog must be a WPF Window with a constructor that takes a
                    // SaveObject.
                    Assert.IsNotNull(editDlg.GetConstructor(new[] { typeof(SaveObject) }), editDlg.Name);
                }
            }

            Dictionary<string, string> expected = new Dictionary<string, string>
            {
                { "sprTnved", "dlgTnvedTree/" },
                { "sprTypeKDTCorrection", "DlgTypeKDTCorrection/" },
                { "sprTypeKTSCorrection", "DlgTypeKTSCorrection/" },
                { "sprCustoms", "DlgCustoms/" },
                { "sprParticipantsVED", "DlgParticipantsVED/" },
                { "sprSignsIntellectual", "DlgIntellectualProperty/" },
                { "sprPrice", "DlgPrices/" },
                { "sprRegime", "DlgRegime/DlgRegimeEdit" },
                { "sprPreferency", "/DlgPreferency" },
                { "sprDocumentCode", "/DlgDocumentCode" },
                { "sprDeclarantG54", "/DlgSprDeclarantG54" },
                { "sprSVH", "/dlgSVH" },
                { "sprUnits", "/dlgUnits" },
                { "sprPaymentSpecific", "/DlgPaymentSpecific" },
                { "sprKVTP", "/DlgPaymentKind" },
                { "sprPaymentCodes", "DlgPaymentCodes/DlgPaymentCodeEdit" },
                { "sprTransport", "/DlgTransport" },
                { "sprPackageTypes", "/DlgPackageTypeCode" },
            };
            // AreEquivalent ignores order but compares whole pairs, so an extra dictionary, a
            // missing one or a renamed type each fail.
            CollectionAssert.AreEquivalent(expected.ToList(), named.ToList());
        }
    }
}
