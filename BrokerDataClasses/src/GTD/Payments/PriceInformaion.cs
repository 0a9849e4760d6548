/*
 * Holds a good's price information in three bindable collections that Select refills. The
 * constructor sets up the PriceList schema, which Select depends on when it copies reader fields
 * by column name.
 */
using System;
using System.ComponentModel;
using System.Data;
using BrokerDataClasses.Spr;

namespace BrokerDataClasses
{
    /// <summary>
    /// Ценовая информация товара: условные цены, группы ценовой информации, к которым он относится,
    /// и строки цен этих групп (PriceList, столбец Group - код группы).
    /// </summary>
    public partial class PriceInformaion
    {
        public PriceInformaion()
        {
            // Column names must match PricingInformation; Group holds the group ID that pairs each
            // row with sprPricingGroupsRec.ID in Groups.
            PriceList.Columns.Add("Group", typeof(int));
            PriceList.Columns.Add("Description", typeof(string));
            PriceList.Columns.Add("Brand", typeof(string));
            PriceList.Columns.Add("Date", typeof(DateTime));
            PriceList.Columns.Add("MainEdIzm", typeof(string));
            PriceList.Columns.Add("CountGoodyDEI", typeof(decimal));
            PriceList.Columns.Add("DEI", typeof(string));
            PriceList.Columns.Add("WeightBrutto", typeof(decimal));
            PriceList.Columns.Add("WeightNetto", typeof(decimal));
            PriceList.Columns.Add("TotalCost", typeof(decimal));
            PriceList.Columns.Add("CustomsCostsDEI", typeof(decimal));
            PriceList.Columns.Add("CustomsCostsKG", typeof(decimal));
            PriceList.Columns.Add("CustomsCostsHT", typeof(decimal));
            // These last two columns are filled only when AppData.CurrentPriceVersion is above 2;
            // otherwise they stay DBNull in every row.
            PriceList.Columns.Add("Izgotovitel", typeof(string));
            PriceList.Columns.Add("TovarZnak", typeof(string));
        }

        public BindingList<UslPrice> UslPriceList { get; } = new BindingList<UslPrice>();

        public BindingList<sprPricingGroupsRec> Groups { get; } = new BindingList<sprPricingGroupsRec>();

        /// <summary>
        /// The getter-only collections keep the same instances for the object's whole life, so
        /// bindings made once see every refill done by Select.
        /// </summary>
        public DataTable PriceList { get; } = new DataTable("PriceList");
    }
}
