namespace BrokerDataClasses.PaymentGuaranteeCalculation
{
    public partial class PGC
    {
        /// <summary>
        /// A declaration that shares this calculation's goods, currency rates and box B, for the windows
        /// written for a declaration (the fee choice): what they set on the goods and box B stays in the
        /// calculation.
        /// </summary>
        public GTD AsDeclaration()
        {
            GTD gtd = new GTD { CurrencyList = CurrencyList, gB = gB };
            gtd.Goodys.Clear();
            foreach (PGCGoody goody in Goodys)
                gtd.Goodys.Add(goody);
            return gtd;
        }
    }
}
