using System.Linq;
using Broker.Common;
using BrokerDataClasses;
using BrokerDataClasses.MDP;
using BrokerDataClasses.Transit;

namespace Broker
{
	/// <summary>
	/// The documents made from a declaration (DT): the launcher hands over the window and document
	/// (the Open* events), which are then filled from the declaration's header and goods.
	/// </summary>
	public static partial class DocumentDispatcher
	{
		/// <summary>
		/// Fills a transit declaration from the DT. ask: when the launcher already holds a transit
		/// declaration with data, nothing is done and 2 is returned, so the user chooses. mode 1
		/// makes a new transit declaration; 10 and more adds the DT's goods to the open one (the
		/// header kept). Returns 1 when the document was filled, 0 when no launcher answered.
		/// </summary>
		public static int CreateTransitFromDT(BrokerDataClasses.GTD gtd, bool ask = true, int mode = 0)
		{
			var e = new OpenTransitEventArgs { CloseandNew = mode == 1, IsMDP = false };
			OpenTransit?.Invoke(e);
			if (e.Transit == null)
				return 0;
			if (ask && e.Status == OpenStatus.Success)
				return 2;
			if (mode < 10)
				FillTransitHeader(e.Transit, gtd);
			AddTransitGoods(e.Transit, gtd);
			return 1;
		}

		/// <summary>
		/// Fills a new DT statement from the DT: its calculation date and box 22 (currency, total).
		/// </summary>
		public static void CreateStatementDtFromDT(BrokerDataClasses.GTD gtd)
		{
			var e = new OpenStatementDtEventArgs { CloseandNew = true };
			OpenStatementDt?.Invoke(e);
			if (e.StatementDt == null)
				return;
			e.StatementDt.DateCalculate = gtd.DateCalculate;
			e.StatementDt.g22.Currency.Code = gtd.g22.Currency.Code;
			e.StatementDt.g22.Currency.Name = gtd.g22.Currency.Name;
			e.StatementDt.g22.Count = gtd.g22.Count;
		}

		/// <summary>
		/// Adds to the TIR carnet (MDP) a shipment with the DT's goods (code, description, weights,
		/// invoice cost in the DT's currency).
		/// </summary>
		public static void CreateMDPFromDT(BrokerDataClasses.GTD gtd)
		{
			var e = new OpenMDPEventArgs();
			OpenMDP?.Invoke(e);
			if (e.MDP == null)
				return;
			var shipment = new ShipmentInfo { MainObject = e.MDP };
			foreach (GTDGoody goody in gtd.Goodys)
			{
				var goods = new MDPGoods(e.MDP)
				{
					TNVEDCode = goody.g33,
					Description = goody.g31.GoodsGroupDescription.GoodsDescription,
					NetWeight = goody.g38,
					GrossWeight = goody.g35,
					InvoicedCost = goody.g42.Count
				};
				goods.Currency.Code = gtd.g22.Currency.Code;
				goods.Currency.Name = gtd.g22.Currency.Name;
				shipment.Goods.Add(goods);
			}
			e.MDP.ShipmentInfo.Add(shipment);
		}

		private static void FillTransitHeader(TD td, BrokerDataClasses.GTD gtd)
		{
			td.g15.Code = gtd.g15.Code;
			td.g15.Name = gtd.g15.Name;
			td.g17.Code = gtd.g17.Code;
			td.g17.Name = gtd.g17.Name;
			td.g22.Currency.Code = gtd.g22.Currency.Code;
			td.g22.Currency.Name = gtd.g22.Currency.Name;
			td.g22.Count = gtd.g22.Count;
		}

		private static void AddTransitGoods(TD td, BrokerDataClasses.GTD gtd)
		{
			int num = td.Goodys.Count == 0 ? 0 : td.Goodys.Max(g => g.GoodyNum);
			foreach (GTDGoody goody in gtd.Goodys)
			{
				var item = new TDGoody(td) { GoodyNum = ++num, g33_1 = goody.g33, g35 = goody.g35 };
				item.g31.GoodsGroupDescription.GoodsDescription = goody.g31.GoodsGroupDescription.GoodsDescription;
				item.g34.Code = goody.g34.Code;
				item.g34.Name = goody.g34.Name;
				item.g42.Count = goody.g42.Count;
				item.g42.Currency.Code = gtd.g22.Currency.Code;
				item.g42.Currency.Name = gtd.g22.Currency.Name;
				td.Goodys.Add(item);
			}
		}
	}
}
