/*
 * Plain data holder for one declaration's dates, totals, parties and payment lines, with no
 * behaviour beyond its constructor. The constructor creates the three item lists and the four
 * DeclarantInfo parties, so a caller can add items or set party fields without null checks.
 */
using System;
using System.Collections.Generic;

namespace Stat.Contract
{
    public class DTData
    {
        /// <summary>
        /// Each DeclarantInfo created here still has a null Contacts, because DeclarantInfo does
        /// not create one itself.
        /// </summary>
        public DTData()
        {
            this.GBItems = new List<GBItemInfo>();
            this.G47Items = new List<G47Info>();
            this.G48Items = new List<G48Info>();
            this.G2 = new DeclarantInfo();
            this.G8 = new DeclarantInfo();
            this.G9 = new DeclarantInfo();
            this.G14 = new DeclarantInfo();
        }

        public DateTime GTDDate { get; set; }

        public string Dir { get; set; }

        public string Proc { get; set; }

        public int CountGoody { get; set; }

        public decimal TotalCustomCost { get; set; }

        public decimal TotalWeightNetto { get; set; }

        public DeclarantInfo G2 { set; get; }

        public DeclarantInfo G8 { set; get; }

        public DeclarantInfo G9 { set; get; }

        public DeclarantInfo G14 { get; set; }

        public List<GBItemInfo> GBItems { set; get; }

        public List<G47Info> G47Items { set; get; }

        public List<G48Info> G48Items { get; set; }

        /// <summary>
        /// CountGoody and GoodyCount are separate properties, and nothing here keeps them in step.
        /// </summary>
        public int GoodyCount { get; set; }

        public int G31LinesCount { get; set; }

        public string G54 { get; set; }

        public bool IsVTO { get; set; }
    }
}
