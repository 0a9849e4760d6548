/*
 * Declares an enum that defines no named members.
 */
namespace Cat.Desktop.SDK.Enums
{
    public enum RateByTnvedQueryType
    {
    }
}
