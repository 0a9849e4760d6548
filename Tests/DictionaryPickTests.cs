using BrokerDataClasses;
using BrokerDataClasses.Spr;
using BrokerDataClasses.Transit;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Sector.Core;

namespace Tests
{
	[TestClass]
	public class DictionaryPickTests
	{
		/// <summary>
		/// BaseDictionary.Exec hands the chosen record to ((SaveObject)box).Assign(record): a
		/// CodeInfo box takes the record's code and name, the guarantee currency its letter code.
		/// </summary>
		[TestMethod]
		public void PickedRecordFillsTheBox()
		{
			CodeInfo country = new CodeInfo();
			((SaveObject)(object)country).Assign(new sprCountryRec { Code = "398", Name = "Казахстан", CodeLat2 = "KZ" });
			Assert.AreEqual("398", country.Code);
			Assert.AreEqual("Казахстан", country.Name);
			Assert.AreEqual("KZ", country.CodeLat2);

			GuaranteeCurrency currency = new GuaranteeCurrency();
			((SaveObject)(object)currency).Assign(new sprCurrencyRec { Code = "840", CodeLat = "USD", Name = "Доллар США" });
			Assert.AreEqual("USD", currency.CurrencyCode);
			Assert.AreEqual("Доллар США", currency.Name);
		}
	}
}
