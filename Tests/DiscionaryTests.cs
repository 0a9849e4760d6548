using System;
using System.Collections;
using BaseDict;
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
            if (Type.GetType("Mono.Runtime") != null)
            {
                Assert.Inconclusive("PresentationFramework недоступен под Mono");
            }
        }

        private class CountryProvider : ILegacyDataProvider
        {
            public bool CanHandle(string table)
            {
                return table == "Country";
            }

            public IEnumerable GetData(string table)
            {
                return new[]
                {
                    new sprCountryRec { Code = "643", Name = "Россия", CodeLat = "RU", CodeLat2 = "RUS" },
                    new sprCountryRec { Code = "398", Name = "Казахстан", CodeLat = " KZ ", CodeLat2 = "KAZ" },
                    new sprCountryRec { Code = "RUS", Name = "Код как латинский" }
                };
            }
        }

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
            Assert.AreEqual("643", countries.GetCountryByCode(" ru ").Code);
            Assert.AreEqual("398", countries.GetCountryByCode("kz").Code);
            Assert.AreEqual("398", countries.GetCountryByCode("Kaz").Code);
            // The Latin code of an earlier record wins over an exact Code further down.
            Assert.AreEqual("643", countries.GetCountryByCode("RUS").Code);
            Assert.IsNull(countries.GetCountryByCode(" 643"));
            Assert.IsNull(countries.GetCountryByCode("XX"));
            Assert.IsNull(countries.GetCountryByCode(null));
        }
    }
}
