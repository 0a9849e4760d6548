/*
 * Tests that creating a KDT or KDTKTS from a `GTD` and flushing deferred string rebuilding leaves
 * no goods marked as changed or due for printing. They also check that `G31_10` flags mark `g31`
 * only when a value really changes. The deferred-work tests install `StringValueRecalcScheduler`
 * with a delegate that queues actions in `fPosted`. `RunPosted` runs the queue at chosen points,
 * and `Cleanup` uninstalls the scheduler after each test.
 */
using BrokerDataClasses;
using BrokerDataClasses.KDT;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System;
using System.Collections.Generic;
using System.Linq;
using UnitTests;

namespace DocumentsTest.KDT
{
	[TestClass]
	public class KdtChangeTrackingTests : BaseDbTest
	{
		/// <summary>
		/// Holds the actions the scheduler posts. MSTest creates a new instance per test, so each
		/// test starts with an empty list.
		/// </summary>
		private readonly List<Action> fPosted = new List<Action>();

		[TestCleanup]
		public void Cleanup()
		{
			// Runs after every test, including those that never installed the scheduler.
			Sector.Core.StringValueRecalcScheduler.Uninstall();
		}

		private static GTD CreateR2Gtd(int goodsCount)
		{
			GTD gtd = new GTD(null) { Resolution = GTD.GTDResolution.res2 };
			// A new `GTD` may already hold goods, so items are added only until the count is
			// reached.
			while (gtd.Goodys.Count < goodsCount)
				gtd.Goodys.Add(new GTDGoody(gtd));
			foreach (GTDGoody goody in gtd.Goodys)
				goody.g31.GoodsGroupDescription.List.Add(new GoodsGroupInformation(goody) { GoodsName = "ТОВАР " + goody.GoodyNum });
			return gtd;
		}

		private static BrokerDataClasses.KDT.KDT CreateKdt(GTD gtd)
		{
			BrokerDataClasses.KDT.KDT kdt = new BrokerDataClasses.KDT.KDT(null) { Resolution = gtd.Resolution };
			kdt.Assign(gtd);
			return kdt;
		}

		private void RunPosted()
		{
			// Runs the queue in FIFO order. Actions posted while it runs are appended and run too,
			// and the loop ends only when nothing is left.
			while (fPosted.Count > 0)
			{
				var action = fPosted[0];
				fPosted.RemoveAt(0);
				action();
			}
		}

		[TestMethod]
		public void CreateFromGtd_DeferredStringValueFlush_DoesNotMarkGoodsChanged()
		{
			Sector.Core.StringValueRecalcScheduler.Install(action => fPosted.Add(action));

			GTD gtd = CreateR2Gtd(3);
			// Flushes work queued by building the `GTD` first, so only work triggered by
			// `CreateKdt` runs after it.
			RunPosted();

			BrokerDataClasses.KDT.KDT kdt = CreateKdt(gtd);
			RunPosted();

			// Collects the numbers of goods flagged either for printing or as having a changed
			// `g31`.
			var changed = kdt.Goodys.Cast<KDTGoody>()
				.Where(g => g.NeedPrint || g.IsPropertyChanged("g31"))
				.Select(g => g.GoodyNum).ToList();

			Assert.AreEqual(0, changed.Count,
				"Отложенная пересборка строк после создания КДТ не должна помечать товары изменёнными, помечены: " + string.Join(",", changed));
			Assert.AreEqual(0, kdt.GetPrintGoodys().Count,
				"Без правок пользователя на печать не должен уходить ни один товар.");
		}

		[TestMethod]
		public void KdtKtsCreateFromGtd_DeferredStringValueFlush_DoesNotMarkGoodsChanged()
		{
			Sector.Core.StringValueRecalcScheduler.Install(action => fPosted.Add(action));

			GTD gtd = CreateR2Gtd(3);
			RunPosted();

			BrokerDataClasses.KDTKTS.KDTKTS kts = new BrokerDataClasses.KDTKTS.KDTKTS(gtd);
			RunPosted();

			Assert.AreEqual(0, kts.GetPrintGoodys().Count,
				"Отложенная пересборка строк после создания КДТ (КТС) не должна отправлять товары на печать.");
		}

		[TestMethod]
		public void G31_10_MarkingFlagsResetWithoutChange_DoesNotMarkG31()
		{
			KDTGoody goody = (KDTGoody)CreateKdt(CreateR2Gtd(1)).Goodys[0];

			// Both flags are set to false. The test expects this to leave `g31` unmarked, so it
			// relies on these flags already being false on a freshly assigned goods item.
			goody.g31.G31_10.MarkingCodeTypeFlag = false;
			goody.g31.G31_10.NeedAutoSetOldMarkingCode = false;

			Assert.IsFalse(goody.IsPropertyChanged("g31"),
				"Сброс флагов 31.10 без изменения значения не должен помечать гр.31.");
			Assert.IsFalse(goody.NeedPrint,
				"Сброс флагов 31.10 без изменения значения не должен отправлять товар на печать.");
		}

		[TestMethod]
		public void G31_10_MarkingFlagRealChange_MarksG31()
		{
			KDTGoody goody = (KDTGoody)CreateKdt(CreateR2Gtd(1)).Goodys[0];

			goody.g31.G31_10.MarkingCodeTypeFlag = true;

			Assert.IsTrue(goody.IsPropertyChanged("g31"),
				"Реальное изменение 31.10 в КДТ помечает гр.31 изменённой.");
			Assert.IsTrue(goody.NeedPrint,
				"Товар с изменённой 31.10 уходит на печать.");
		}
	}
}
