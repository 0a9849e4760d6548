/*
 * Declares Compress and Decompress, each taking and returning a byte array.
 */
namespace Cat.Desktop.SDK.Services
{
    public interface ICompressionService
    {
        byte[] Compress(byte[] data);
        byte[] Decompress(byte[] data);
    }
}
