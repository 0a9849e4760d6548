/*
 * Sbor starts at 1 and the following members count up to Special at 8, while None is 1000.
 */
namespace Cloud.Dto
{
    public enum PaymentCalculationType
    {
        None = 1000,
        Sbor = 1,
        Duty,
        Excise,
        NDS,
        SafeDuty,
        OtherPayment,
        Antideping,
        Special
    }
}
