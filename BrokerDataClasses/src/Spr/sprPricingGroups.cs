/*
 * Sets up the price-groups dictionary as number 49 and loads its sprPricingGroupsRec rows from the
 * PricingGroups table into both the working and original lists.
 */
using System.ComponentModel;
using BaseDict;

namespace BrokerDataClasses.Spr
{
    /// <summary>
    /// Справочник «Группы цен».
    /// </summary>
    [Dictionary]
    public class sprPricingGroups : BaseDictionary
    {
        public sprPricingGroups()
        {
            ID = 49;
            Name = "Группы цен";
            fList = new BindingList<sprPricingGroupsRec>();
            fOriginalList = new BindingList<sprPricingGroupsRec>();
            Load("PricingGroups");
        }
    }
}
