/*
 * Holds the method 1 deduction amounts of one declared good and keeps their total in step. Each
 * component setter raises a change notice and, once the object is loaded, rewrites
 * TotalDeductionAmount as the sum of the three. That setter then asks the owning
 * GoodsCustomsCostType to recompute its customs cost.
 */
using Sector.Core;

namespace BrokerDataClasses.DTS2
{
    /// <summary>
    /// Метод 1: вычеты; MainObject - товар ДТС. В загруженной строке итог - сумма вычетов, с ним -
    /// таможенная стоимость товара.
    /// </summary>
    public class Method1DeductionType : SaveObject
    {
        private decimal fBuildingAmount;
        private decimal fUnionTransportCharge;
        private decimal fUnionTaxPayment;
        private decimal fTotalDeductionAmount;

        public decimal BuildingAmount { get { return fBuildingAmount; } set { fBuildingAmount = value; Changed(nameof(BuildingAmount)); } }

        public decimal UnionTransportCharge { get { return fUnionTransportCharge; } set { fUnionTransportCharge = value; Changed(nameof(UnionTransportCharge)); } }

        public decimal UnionTaxPayment { get { return fUnionTaxPayment; } set { fUnionTaxPayment = value; Changed(nameof(UnionTaxPayment)); } }

        public decimal TotalDeductionAmount
        {
            get { return fTotalDeductionAmount; }
            set
            {
                fTotalDeductionAmount = value;
                DoPropertyChanged(nameof(TotalDeductionAmount));
                // The as-cast and null-conditional call skip the recalculation when MainObject is
                // null or is not a GoodsCustomsCostType.
                if (IsLoaded)
                    (MainObject as GoodsCustomsCostType)?.CalcCustomsCost();
            }
        }

        private void Changed(string name)
        {
            DoPropertyChanged(name);
            // While the object is still loading, the stored total is kept as read. For example,
            // components 100, 20 and 5 with a stored total of 130 stay that way until a component
            // is set after loading.
            if (IsLoaded)
                TotalDeductionAmount = BuildingAmount + UnionTransportCharge + UnionTaxPayment;
        }
    }
}
