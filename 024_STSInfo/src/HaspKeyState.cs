/*
 * Results of a key presence check; ServiceUnavailable equals ServiceDown.
 */
namespace STS.Info
{
    public enum HaspKeyState
    {
        Present = 0,
        Absent = 1,
        Unknown = 2,
        ServiceDown = 3,
        // Name 032 uses.
        ServiceUnavailable = ServiceDown,
    }
}
