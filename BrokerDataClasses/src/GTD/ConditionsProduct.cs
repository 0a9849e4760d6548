/*
 * Holds one processing product of a goods item: a commodity code, a description and an information
 * kind code.
 */
using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Продукт переработки (отходы) в условиях переработки товара графы 31.
    /// </summary>
    public partial class ConditionsProduct : SaveObject
    {
        public ConditionsProduct()
        {
        }

        /// <summary>
        /// Sets MainObject to the owner; the parameterless constructor leaves it unset.
        /// </summary>
        public ConditionsProduct(SaveObject mainObject)
        {
            MainObject = mainObject;
        }

        public string GoodsTNVEDCode { get; set; }

        public string GoodsDescription { get; set; }

        public int InformationKindCode { get; set; }

        public bool IsEmpty
        {
            // InformationKindCode is not checked, so a product that has only a kind code still
            // counts as empty.
            get { return string.IsNullOrEmpty(GoodsTNVEDCode) && string.IsNullOrEmpty(GoodsDescription); }
        }
    }
}
