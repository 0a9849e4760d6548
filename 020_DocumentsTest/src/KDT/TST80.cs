/*
 * Round-trip check of merging a KDT or KDTKTS into a DT. `MergeTest` loads a `GTD` from the file
 * and the KDT or KDTKTS from the same file, linking them to that `GTD`. It merges into a clone
 * numbered as a changed DT, saves the clone, then reloads it by ID and compares it with the source
 * KDT. Finally it toggles `g47` and `B` auto-calculation on another clone and compares `g47` with
 * the saved document. The UI delegates are replaced first so that no dialog can block the run.
 */
using System;
using System.IO;
using Broker.Services;
using BrokerDataClasses;
using BrokerDataClasses.KDT;
using BrokerDataClasses.KDTKTS;
using BrokerDataClasses.Service;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using UnitTests;

namespace DocumentsTest.KDT
{
	[TestClass]
	[DeploymentItem(@"TestDocuments\TST-80", @"TestDocuments\TST-80")]
	public class TST80 : BaseDbTest
	{
		private static void MergeTest(string filename)
		{
			// Always takes the first offered rate, and answers No to clearing payments and to
			// loading rates from the database.
			UIService.SelectRatesDelegate = delegate(RateType type, int i, string s, System.ComponentModel.BindingList<RateInfo> rates)
			{
				return rates[0];
			};
			UIService.NeedClearPaymentsDelegate = delegate
			{
				return System.Windows.MessageBoxResult.No;
			};
			UIService.IsNeedLoadRatesFromDBDelegate = delegate
			{
				return System.Windows.MessageBoxResult.No;
			};

			Assert.IsTrue(File.Exists(filename), "file not found " + filename);

			// грузим ГТД
			GTD gtd = new GTD(null);
			gtd.LoadFromFile(filename);

			FileService fs = new FileService();
			fs.LoadFile(filename);

			KDTKTS kts = null;
			BrokerDataClasses.KDT.KDT kdt = null;

			Assert.IsTrue(fs.HasKDT);

			// грузим КДТ
			if (fs.IsKDTKTS)
			{
				kts = fs.GetKDTKTS();
				// Links the loaded KDT to `gtd`, which the merge and comparison below use.
				fs.SetReferencesKDTKTS(kts, gtd);
			}
			else
			{
				kdt = fs.GetKDT();
				fs.SetReferencesKDT(kdt, gtd);
			}

			// клон gtd
			GTD gtd2 = GTDService.GetClone(gtd);
			// The clone gets a number derived from the source `NumID` through `GetNumIDChangeDT`.
			gtd2.NumID = GTDService.GetNumIDChangeDT(gtd.NumID);

			// MergeWithKDT
			if (fs.IsKDTKTS)
				GTDService.MergeWithKDT(gtd2, kts);
			else
				GTDService.MergeWithKDT(gtd2, kdt);

			// XML properties are built after the merge and before `Save`.
			gtd2.BuildXmlProperties();

			// сохранили
			gtd2.Save();

			// read
			Guid id = gtd2.ID;
			// A fresh instance reads the saved clone from storage by ID, so the comparison sees
			// persisted data rather than the in-memory object.
			GTD gtd3 = new GTD(null) { ID = id, IsDataLoading = true, IsLoadCurrencyList = false };
			gtd3.Load();

			// проверяем
			if (kts != null)
				GTDAndKDTComparer.CompareKDTKTSAndGTD(kts, gtd3);

			if (kdt != null)
				GTDAndKDTComparer.CompareKDTAndGTD(kdt, gtd3);

			// Switching each auto-calculation flag off and on is done on a clone, so `gtd2` itself
			// stays unchanged for the `g47` comparison.
			GTD clone = GTDService.GetClone(gtd2);
			clone.AutoCalcG47 = false;
			clone.AutoCalcG47 = true;
			clone.AutoCalcGB = false;
			clone.AutoCalcGB = true;
			GTDComparer.Compare47GTDWoDate(gtd2, clone);
		}
	}
}
