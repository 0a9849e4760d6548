/*
 * Tests that `G44_Data.ElCurrencyCode` and `ElCurrencyCodeListId` are "KZT" and "2022" for
 * document code 10014, and empty strings for any other or empty code. `CreateData` builds a new
 * `GTD`, takes its first goods item and creates the `G44_Data` for it with only `DocumentCode`
 * set.
 */
using BrokerDataClasses;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using UnitTests;

namespace DocumentsTest.G44Tests
{
	/// <summary>
	/// Валюта записи графы 44 определяется по коду документа;
	/// прочие коды документов — без валюты.
	/// </summary>
	[TestClass]
	public class G44ElCurrencyCodeTests : BaseDbTest
	{
		[TestMethod]
		public void ElCurrencyCode_DocumentCode10014_ReturnsKzt()
		{
			G44_Data g44 = CreateData("10014");

			Assert.AreEqual("KZT", g44.ElCurrencyCode);
			Assert.AreEqual("2022", g44.ElCurrencyCodeListId);
		}

		[TestMethod]
		public void ElCurrencyCode_DocumentCodeOther_ReturnsEmpty()
		{
			G44_Data g44 = CreateData("99999");

			Assert.AreEqual(string.Empty, g44.ElCurrencyCode);
			Assert.AreEqual(string.Empty, g44.ElCurrencyCodeListId);
		}

		[TestMethod]
		public void ElCurrencyCode_DocumentCodeEmpty_ReturnsEmpty()
		{
			G44_Data g44 = CreateData(string.Empty);

			Assert.AreEqual(string.Empty, g44.ElCurrencyCode);
			Assert.AreEqual(string.Empty, g44.ElCurrencyCodeListId);
		}

		[TestMethod]
		public void ElCurrencyCode_DocumentCode10014_NoProcessingCost_StillReturnsKzt()
		{
			// валюта по коду документа не зависит
			// от стоимости обработки товаров
			G44_Data g44 = CreateData("10014");
			g44.ProcessingGoodsCost = 0;

			Assert.AreEqual("KZT", g44.ElCurrencyCode);
		}

		private static G44_Data CreateData(string documentCode)
		{
			GTD gtd = new GTD(null);
			// Relies on a new `GTD` already containing one goods item.
			GTDGoody goody = gtd.Goodys[0];

			return new G44_Data(goody) { DocumentCode = documentCode };
		}
	}
}
