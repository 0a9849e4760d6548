/*
 * Declares one operation that takes a byte array and returns nothing.
 */
namespace Stat.Client
{
    public interface IHaspCrypt
    {
        void Crypt(byte[] data);
    }
}
