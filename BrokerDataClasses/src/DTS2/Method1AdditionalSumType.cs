/*
 * Keeps the method-1 additional charges of one goods item and keeps their total and the item's
 * customs cost up to date. Each amount setter calls Changed, which raises the notification and,
 * once IsLoaded is set, recomputes TotalAdditionalSum. That setter then asks the owning
 * GoodsCustomsCostType to recompute its customs cost. Before loading, values are stored exactly as
 * given, so Assign can copy the DTS-1 totals unchanged and switch IsLoaded on afterwards.
 */
using Sector.Core;

namespace BrokerDataClasses.DTS2
{
    /// <summary>
    /// Метод 1: дополнительные начисления (BorderPlace - место доставки до границы); MainObject - товар ДТС.
    /// В загруженной строке итог - сумма начислений, с ним - таможенная стоимость товара.
    /// </summary>
    public class Method1AdditionalSumType : SaveObject
    {
        private decimal fAgentBonus;
        private decimal fPackageExpenses;
        private decimal fStoreCost;
        private decimal fProductionToolkitCost;
        private decimal fWorkingStockCost;
        private decimal fDesignPayment;
        private decimal fIntellectualPropertyPayment;
        private decimal fSellerIncome;
        private decimal fBorderTransportCharges;
        private decimal fLoadCharges;
        private decimal fInsuranceCharges;
        private decimal fTotalAdditionalSum;

        public decimal AgentBonus { get { return fAgentBonus; } set { fAgentBonus = value; Changed(nameof(AgentBonus)); } }

        public decimal PackageExpenses { get { return fPackageExpenses; } set { fPackageExpenses = value; Changed(nameof(PackageExpenses)); } }

        public decimal StoreCost { get { return fStoreCost; } set { fStoreCost = value; Changed(nameof(StoreCost)); } }

        public decimal ProductionToolkitCost { get { return fProductionToolkitCost; } set { fProductionToolkitCost = value; Changed(nameof(ProductionToolkitCost)); } }

        public decimal WorkingStockCost { get { return fWorkingStockCost; } set { fWorkingStockCost = value; Changed(nameof(WorkingStockCost)); } }

        public decimal DesignPayment { get { return fDesignPayment; } set { fDesignPayment = value; Changed(nameof(DesignPayment)); } }

        public decimal IntellectualPropertyPayment { get { return fIntellectualPropertyPayment; } set { fIntellectualPropertyPayment = value; Changed(nameof(IntellectualPropertyPayment)); } }

        public decimal SellerIncome { get { return fSellerIncome; } set { fSellerIncome = value; Changed(nameof(SellerIncome)); } }

        public decimal BorderTransportCharges { get { return fBorderTransportCharges; } set { fBorderTransportCharges = value; Changed(nameof(BorderTransportCharges)); } }

        public decimal LoadCharges { get { return fLoadCharges; } set { fLoadCharges = value; Changed(nameof(LoadCharges)); } }

        public decimal InsuranceCharges { get { return fInsuranceCharges; } set { fInsuranceCharges = value; Changed(nameof(InsuranceCharges)); } }

        public decimal TotalAdditionalSum
        {
            get { return fTotalAdditionalSum; }
            set
            {
                fTotalAdditionalSum = value;
                DoPropertyChanged(nameof(TotalAdditionalSum));
                // Recalculation runs only for loaded rows. During Assign, the total from the DTS-1
                // line is set before IsLoaded, so CalcCustomsCost does not run on partly filled
                // data. If MainObject is not a goods item, the step is skipped.
                if (IsLoaded)
                    (MainObject as GoodsCustomsCostType)?.CalcCustomsCost();
            }
        }

        /// <summary>
        /// BorderPlace is not part of the total and raises no notification.
        /// ApplyBorderPlace61ToAllGoods overwrites it on every item.
        /// </summary>
        public string BorderPlace { get; set; }

        private void Changed(string name)
        {
            DoPropertyChanged(name);
            // The total is the sum of the eleven amounts and replaces any value set directly. For
            // example, 100 transport and 20 insurance with everything else zero give 120, and the
            // item's national cost becomes basis plus 120 minus deductions.
            if (IsLoaded)
                TotalAdditionalSum = AgentBonus + PackageExpenses + StoreCost + ProductionToolkitCost + WorkingStockCost + DesignPayment
                    + IntellectualPropertyPayment + SellerIncome + BorderTransportCharges + LoadCharges + InsuranceCharges;
        }
    }
}
