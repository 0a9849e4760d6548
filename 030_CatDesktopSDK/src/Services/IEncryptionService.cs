/*
 * Declares Encrypt and Decrypt, each taking and returning a byte array.
 */
namespace Cat.Desktop.SDK.Services
{
    public interface IEncryptionService
    {
        byte[] Encrypt(byte[] data);
        byte[] Decrypt(byte[] data);
    }
}
