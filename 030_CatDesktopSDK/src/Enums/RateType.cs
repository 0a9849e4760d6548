/*
 * Declares an enum with one member, Excise, whose value is zero.
 */
namespace Cat.Desktop.SDK.Enums
{
    public enum RateType
    {
        Excise
    }
}
