/*
 * Lists document kinds numbered 0 to 6; an unset field defaults to DT.
 */
namespace Cloud.Dto
{
    public enum DocumentType
    {
        DT = 0,
        Transit = 1,
        Act = 2,
        Statement171 = 3,
        Statement263 = 4,
        Transport = 5,
        Express = 6
    }
}
