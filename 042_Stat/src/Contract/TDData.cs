/*
 * Plain data holder for a TD document: three parties, totals, regime, filler, customs post and
 * user login. The constructor creates G2, G8 and G14 so callers can fill them directly, but their
 * Contacts stay null. Unlike DTData, this class has no item lists.
 */
using System;

namespace Stat.Contract
{
    public class TDData
    {
        public TDData()
        {
            this.G2 = new DeclarantInfo();
            this.G8 = new DeclarantInfo();
            this.G14 = new DeclarantInfo();
        }

        public DeclarantInfo G2 { get; set; }

        public DeclarantInfo G8 { get; set; }

        public DeclarantInfo G14 { get; set; }

        public DateTime GTDDate { get; set; }

        public string Dir { get; set; }

        public int CountGoody { get; set; }

        public decimal TotalCost { get; set; }

        public decimal TotalInvoiceCost { get; set; }

        public decimal TotalWeightBrutto { get; set; }

        public decimal TotalWeight { get; set; }

        public string RegimeFeature { get; set; }

        public string g50FillerFIO { get; set; }

        public string CustomsPost { get; set; }

        public string UserLogin { get; set; }

        public int GoodyCount { get; set; }
    }
}
