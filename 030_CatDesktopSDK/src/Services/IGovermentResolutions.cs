/*
 * Declares an interface with no members that any type can implement.
 */
namespace Cat.Desktop.SDK.Services
{
    public interface IGovermentResolutions
    {
    }
}
