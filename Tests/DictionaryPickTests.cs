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

		/// <summary>
		/// The box-47 row, box 37 and the KATO/category picks (a participant's ITN, its branch's,
		/// box 50's own fields) take the record's code, the row's currency and unit their names too,
		/// an address the KATO record's region.
		/// </summary>
		[TestMethod]
		public void PickedCodeGoesToTheFieldThePageShows()
		{
			G47Item row = new G47Item();
			foreach (object rec in new object[] { new sprKVTPRec { Code = "1010" }, new sprPaymentSpecificRec { Code = "ИУ" },
				new sprCurrencyRec { Code = "978", Name = "Евро" }, new sprUnitsRec { Code = "166", Name = "Килограмм" } })
				((SaveObject)row).Assign(rec);
			CollectionAssert.AreEqual(new[] { "1010", "ИУ", "978", "Евро", "166", "Килограмм" }, new[] { row.PaymentModeCode,
				row.PaymentCode, row.RateCurrencyCode2, row.RateCurrencyName2, row.RateTNVEDQualifierCode2, row.RateTNVEDQualifierName2 });

			G37 g37 = new G37();
			((SaveObject)(object)g37).Assign(new sprRegimeRec { Code = "80" });
			Assert.AreEqual("80", g37.G37_1);

			Declarant declarant = new Declarant();
			((SaveObject)declarant).Assign(new sprKatoRec { Code = "751110000" });
			((SaveObject)declarant.BranchDescription).Assign(new sprKategoriiRec { Code = "2" });
			Assert.AreEqual("751110000", declarant.ITN.Kato);
			Assert.AreEqual("2", declarant.BranchDescription.ITN.Kat);

			G50_OrgData g50 = new G50_OrgData();
			((SaveObject)g50).Assign(new sprKatoRec { Code = "751110000" });
			Assert.AreEqual("751110000", g50.KATO);
			((SaveObject)g50.Address).Assign(new sprKatoRec { Code = "750000000", Name = "Алматы" });
			Assert.AreEqual("Алматы", g50.Address.Region);
		}

		/// <summary>
		/// A goods' packing takes the presence code (3) and the packing kind (5), box 43 the valuation
		/// method (38) and the control result (39); a row of its packing list the kind (5).
		/// </summary>
		[TestMethod]
		public void PackingAndBox43TakeThePickedCodes()
		{
			GoodsPacking packing = new GoodsPacking();
			((SaveObject)packing).Assign(new sprFormPackListRec { Code = "0" });
			((SaveObject)packing).Assign(new sprPackageTypesRec { Code = "CT", Name = "Картонная коробка" });
			PackingInformation row = new PackingInformation(packing);
			((SaveObject)row).Assign(new sprPackageTypesRec { Code = "PK" });
			G43 g43 = new G43();
			((SaveObject)g43).Assign(new sprCustomeEvalukRec { Code = "1" });
			((SaveObject)g43).Assign(new sprCCVresultRec { Code = "2" });
			CollectionAssert.AreEqual(new[] { "0", "CT", "PK", "1", "2" },
				new[] { packing.PackageTypeCode, packing.CodeVidPakage, row.Code, g43.CodePlase, g43.CodeR });
		}

		/// <summary>
		/// The declaration's box 20 takes the delivery terms' code and keeps its typed place, box 24
		/// the deal character's code.
		/// </summary>
		[TestMethod]
		public void DeclarationBoxes20And24TakeThePickedCode()
		{
			BrokerDataClasses.GTD gtd = new BrokerDataClasses.GTD();
			gtd.g20.Name = "Алматы";
			((SaveObject)gtd.g20).Assign(new sprKWRec { Code = "FCA", Name = "Франко-перевозчик" });
			((SaveObject)gtd.g24).Assign(new sprDealCharacterRec { Code = "010", Name = "Купля-продажа" });
			Assert.AreEqual("FCA", gtd.g20.Code);
			Assert.AreEqual("Алматы", gtd.g20.Name);
			Assert.AreEqual("010", gtd.g24.Code);
		}

		/// <summary>
		/// Box B's record takes the payment code (8) and kind (35), a warehouse its type (56) and customs
		/// post (14), the transit box 50 the station (57) and the declarant the page adds to dictionary 60,
		/// an identity card the kind of its document (23).
		/// </summary>
		[TestMethod]
		public void OtherPicksLandInTheFieldsThePagesShow()
		{
			GBItem gb = new GBItem();
			((SaveObject)gb).Assign(new sprPaymentCodesRec { Code = "5010" });
			((SaveObject)gb).Assign(new sprKVTPRec { Code = "1010" });
			sprSVHRec svh = new sprSVHRec { ID = 7 };
			svh.Assign(new sprWhereMerchRec { Code = "11" });
			svh.Assign(new sprCustomsRec { Code = "50401" });
			BrokerDataClasses.Transit.G50 g50 = new BrokerDataClasses.Transit.G50();
			g50.Assign(new sprRailwayStationsRec { Code = "690007" });
			g50.Assign(new sprDeclarantG54Rec { Name = "Иван", SecondName = "Петрович", SurName = "Сидоров", Post = "Брокер" });
			IdentityCard card = new IdentityCard();
			card.Assign(new sprIdentityDocRec { Code = "RU01001", Name = "Паспорт" });
			CollectionAssert.AreEqual(new object[] { "5010", "1010", 7, "11", "50401", "690007", "Сидоров Иван Петрович", "Брокер", "RU01001", "Паспорт" },
				new object[] { gb.PaymentModeCode, gb.PaymentCode, svh.ID, svh.Type, svh.CustomsPost, g50.RailwayStationCode,
					g50.FillerFIO, g50.FillerPost, card.IdentityCardType, card.IdentityCardName });
		}
	}
}
