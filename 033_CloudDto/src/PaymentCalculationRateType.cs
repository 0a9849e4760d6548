/*
 * Lists rate kinds with implicit values 0 to 3, so an unset field reads as None.
 */
namespace Cloud.Dto
{
    public enum PaymentCalculationRateType
    {
        None,
        Advalor,
        Specific,
        Combined
    }
}
