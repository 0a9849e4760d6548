/*
 * Enumerates three cost calculation modes; an unset field holds zero, which is
 * InvoiceCostToCustomCost.
 */
namespace Cloud.Dto
{
    public enum CalculationCostMode
    {
        InvoiceCostToCustomCost = 0,
        CustomCostToInvoiceCost = 1,
        NotCalculate = 2
    }
}
