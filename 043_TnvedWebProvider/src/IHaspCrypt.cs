/*
 * Declares a hasp-key operation that transforms a byte buffer in place.
 */
namespace TnvedWebProvider
{
    public interface IHaspCrypt
    {
        void Crypt(byte[] data);
    }
}
