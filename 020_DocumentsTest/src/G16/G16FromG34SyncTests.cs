/*
 * Database-backed tests that check country field `g16` of a `GTD` against the `g34` codes of its
 * goods. Each test builds the document with `CreateGtd` and confirms that the country dictionary
 * has the needed records, marking itself inconclusive otherwise. It then sets `g34` codes or
 * removes goods and asserts `g16` right after each step. Because of this, `g16` must be
 * recalculated synchronously on each code assignment, and after removal once
 * `DoAfterMultipleGoodsRemoval` has run. The dictionary checks need the date that `CreateGtd`
 * sets.
 */
using System;
using BaseDict;
using BrokerDataClasses;
using BrokerDataClasses.Spr;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Sector.Core;
using UnitTests;

namespace DocumentsTest.G16
{
	/// <summary>
	/// Гр. 16 (страна происхождения) считается из графы 34а (код страны) товаров ДТ:
	/// одинаковый код во всех товарах — гр. 16 = эта страна;
	/// разные коды или пустой код у части товаров — гр. 16 = «РАЗНЫЕ»;
	/// пустой код у всех товаров — гр. 16 пустая.
	/// ДТ создаётся с выключенным автопересчётом гр. 47 и Б.
	/// </summary>
	[TestClass]
	public class G16FromG34SyncTests : BaseDbTest
	{
		private const string China = "CN";
		private const string Germany = "DE";
		private const string Kazakhstan = "KZ";
		/// <summary>
		/// Compared with `g16.Name`, not `Code`, and also looked up by name in the dictionary.
		/// </summary>
		private const string Different = "РАЗНЫЕ";

		[TestMethod]
		public void G16_ShouldBeCountry_WhenAllGoodsHaveSameCode()
		{
			GTD gtd = CreateGtd();
			RequireCountries(gtd, China);
			// The test relies on a new `GTD` already holding one goods item.
			GTDGoody g1 = gtd.Goodys[0];
			GTDGoody g2 = AddGoody(gtd);

			g1.g34.Code = China;
			g2.g34.Code = China;

			// Checked straight after the assignment, with no explicit recalculation call.
			Assert.AreEqual(China, gtd.g16.Code, "Гр. 16 не получила общий код стран товаров.");
			Assert.IsFalse(string.IsNullOrEmpty(gtd.g16.Name), "Гр. 16 без наименования страны.");
		}

		[TestMethod]
		public void G16_ShouldBeDifferent_WhenGoodsHaveDifferentCodes()
		{
			GTD gtd = CreateGtd();
			RequireCountries(gtd, China, Germany);
			RequireDifferentRecord(gtd);
			GTDGoody g1 = gtd.Goodys[0];
			GTDGoody g2 = AddGoody(gtd);

			g1.g34.Code = China;
			g2.g34.Code = Germany;

			Assert.AreEqual(Different, gtd.g16.Name, "При разных странах товаров в гр. 16 ожидалось «РАЗНЫЕ».");
		}

		[TestMethod]
		public void G16_ShouldBeDifferent_WhenOnlyPartOfGoodsHasCode()
		{
			GTD gtd = CreateGtd();
			RequireCountries(gtd, China);
			RequireDifferentRecord(gtd);
			GTDGoody g1 = gtd.Goodys[0];
			GTDGoody g2 = AddGoody(gtd);

			g1.g34.Code = China;
			// An empty code on one item counts as a different country, not as a missing one.
			g2.g34.Code = string.Empty;

			Assert.AreEqual(Different, gtd.g16.Name, "Пустая 34а у части товаров считается отличающейся страной.");
		}

		[TestMethod]
		public void G16_ShouldBeEmpty_WhenAllGoodsCodesCleared()
		{
			GTD gtd = CreateGtd();
			RequireCountries(gtd, China);
			RequireDifferentRecord(gtd);
			GTDGoody g1 = gtd.Goodys[0];
			GTDGoody g2 = AddGoody(gtd);

			g1.g34.Code = China;
			g2.g34.Code = China;
			Assert.AreEqual(China, gtd.g16.Code, "Предусловие: гр. 16 = КИТАЙ.");

			// With one code cleared and the other still CN, the codes differ, so "РАЗНЫЕ" is
			// expected.
			g1.g34.Code = string.Empty;
			Assert.AreEqual(Different, gtd.g16.Name, "Промежуточное состояние: ожидалось «РАЗНЫЕ».");

			g2.g34.Code = string.Empty;

			Assert.IsTrue(gtd.g16.IsEmpty(),
				"После очистки 34а у всех товаров гр. 16 должна быть пустой, а осталось «" + gtd.g16.Name + "» / «" + gtd.g16.Code + "».");
		}

		[TestMethod]
		public void G16_ShouldBeEmpty_WhenSingleGoodCodeCleared()
		{
			GTD gtd = CreateGtd();
			RequireCountries(gtd, China);
			GTDGoody g = gtd.Goodys[0];

			g.g34.Code = China;
			Assert.AreEqual(China, gtd.g16.Code, "Предусловие: гр. 16 = КИТАЙ.");

			g.g34.Code = string.Empty;

			Assert.IsTrue(gtd.g16.IsEmpty(),
				"После очистки 34а единственного товара гр. 16 должна быть пустой, а осталось «" + gtd.g16.Name + "».");
		}

		[TestMethod]
		public void G16_ShouldBeRecalculated_AfterMultipleGoodsRemoval()
		{
			GTD gtd = CreateGtd();
			RequireCountries(gtd, China, Germany);
			RequireDifferentRecord(gtd);
			GTDGoody g1 = gtd.Goodys[0];
			GTDGoody g2 = AddGoody(gtd);

			g1.g34.Code = China;
			g2.g34.Code = Germany;
			Assert.AreEqual(Different, gtd.g16.Name, "Предусловие: гр. 16 = РАЗНЫЕ.");

			// Removes the DE item at index 1, leaving only CN, so `g16` should go back to CN.
			RemoveGoodyLikeBulkDelete(gtd, 1);

			Assert.AreEqual(China, gtd.g16.Code, "После массового удаления гр. 16 не пересчитана по оставшимся товарам.");
		}

		[TestMethod]
		public void G16_ShouldBeEmpty_AfterMultipleGoodsRemovalLeavesOnlyEmptyCodes()
		{
			GTD gtd = CreateGtd();
			RequireCountries(gtd, China);
			RequireDifferentRecord(gtd);
			GTDGoody g1 = gtd.Goodys[0];
			GTDGoody g2 = AddGoody(gtd);

			g1.g34.Code = China;
			g2.g34.Code = string.Empty;
			Assert.AreEqual(Different, gtd.g16.Name, "Предусловие: гр. 16 = РАЗНЫЕ.");

			// Removes the CN item, leaving only the empty code, so `g16` should be empty.
			RemoveGoodyLikeBulkDelete(gtd, 0);

			Assert.IsTrue(gtd.g16.IsEmpty(),
				"После удаления товара со страной гр. 16 должна быть пустой, а осталось «" + gtd.g16.Name + "».");
		}

		[TestMethod]
		public void G16_ShouldBeRefilled_AfterClearing()
		{
			GTD gtd = CreateGtd();
			RequireCountries(gtd, China, Kazakhstan);
			RequireDifferentRecord(gtd);
			GTDGoody g1 = gtd.Goodys[0];
			GTDGoody g2 = AddGoody(gtd);

			g1.g34.Code = China;
			g2.g34.Code = China;

			g1.g34.Code = string.Empty;
			g2.g34.Code = string.Empty;
			Assert.IsTrue(gtd.g16.IsEmpty(), "Предусловие: гр. 16 пустая.");

			// One item is KZ and the other still empty, so "РАЗНЫЕ" is expected before the second
			// item matches.
			g1.g34.Code = Kazakhstan;
			Assert.AreEqual(Different, gtd.g16.Name, "Промежуточное состояние: ожидалось «РАЗНЫЕ».");

			g2.g34.Code = Kazakhstan;

			Assert.AreEqual(Kazakhstan, gtd.g16.Code, "Гр. 16 не заполнилась заново после очистки.");
		}

		private static GTD CreateGtd()
		{
			// The date is needed because `RequireCountries` and `RequireDifferentRecord` fetch the
			// dictionary for `gA.Date`. Automatic recalculation of `g47` and `B` is turned off
			// afterwards.
			GTD gtd = new GTD(null) { Resolution = GTD.GTDResolution.res2 };
			gtd.gA.Date = DateTime.Today;
			gtd.AutoCalcG47 = false;
			gtd.AutoCalcGB = false;

			return gtd;
		}

		/// <summary>Добавляет товар через <c>Goodys.Add</c>.</summary>
		private static GTDGoody AddGoody(GTD gtd)
		{
			GTDGoody goody = new GTDGoody(gtd);
			gtd.Goodys.Add(goody);

			return goody;
		}

		/// <summary>
		/// Удаляет товар при сброшенном <c>IsLoaded</c>, затем вызывает
		/// <see cref="GTD.DoAfterMultipleGoodsRemoval"/>.
		/// </summary>
		private static void RemoveGoodyLikeBulkDelete(GTD gtd, int index)
		{
			// `IsLoaded` is cleared only around `RemoveAt` and restored in `finally` even if
			// removal throws. `g16` is then expected to be correct only after the explicit
			// `DoAfterMultipleGoodsRemoval` call.
			gtd.IsLoaded = false;
			try
			{
				gtd.Goodys.RemoveAt(index);
			}
			finally
			{
				gtd.IsLoaded = true;
			}
			gtd.DoAfterMultipleGoodsRemoval();
		}

		/// <summary>
		/// Записи справочника стран нужные для сценария. Нет — тест помечается
		/// неопределённым.
		/// </summary>
		private static void RequireCountries(GTD gtd, params string[] codes)
		{
			// The dictionary is fetched for the document date with the time part dropped.
			BaseDictionary countries = AppData.Dictionarys.GetDictionary(1, gtd.gA.Date.Date);
			foreach (string code in codes)
			{
				// A null result or a record of another type fails the pattern.
				// `Assert.Inconclusive` throws, so checking stops at the first missing code.
				if (countries.Find("CodeLat2", code) is sprCountryRec) continue;

				Assert.Inconclusive("В справочнике стран тестовой БД нет кода " + code + ".");
			}
		}

		private static void RequireDifferentRecord(GTD gtd)
		{
			BaseDictionary countries = AppData.Dictionarys.GetDictionary(1, gtd.gA.Date.Date);
			// The lookup is by the `Name` column, unlike the `CodeLat2` lookup used for country
			// codes.
			if (countries.Find("Name", Different) is sprCountryRec) return;

			Assert.Inconclusive("В справочнике стран тестовой БД нет записи «РАЗНЫЕ».");
		}
	}
}
