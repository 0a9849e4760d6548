/*
 * Encrypts and decrypts byte arrays with AES, using a key and IV given as Base64 in the options.
 * Encryption goes through one shared Aes object under a lock, and decryption uses a decryptor kept
 * per thread.
 */
using System;
using System.Security.Cryptography;
using System.Threading;

namespace Cat.Desktop.SDK.Services;

public class EncryptionService : IEncryptionService, IDisposable
{
    private const int ENCRYPTION_KEY_SIZE = 256;
    private const int ENCRYPTION_BLOCK_SIZE = 128;
    private readonly byte[] _encryptionKey;
    private readonly byte[] _encryptionIV;
    private readonly Aes _aes;
    private readonly ThreadLocal<ICryptoTransform> _decryptor;

    public EncryptionService(CatalogsEncryptionOptions options)
    {
        _encryptionKey = Convert.FromBase64String(options.Key);
        _encryptionIV = Convert.FromBase64String(options.IV);
        _aes = CreateAes();

        // Each thread gets its own decryptor, created under the lock on _aes; tracking all values
        // lets Dispose reach every thread's instance.
        _decryptor = new ThreadLocal<ICryptoTransform>(() => { lock (_aes) { return _aes.CreateDecryptor(_aes.Key, _aes.IV); } }, true);
    }

    public byte[] Encrypt(byte[] data)
    {
        // An empty array is rejected with the same exception as null.
        if (data == null || data.Length == 0)
        {
            throw new ArgumentNullException(nameof(data));
        }

        // A new encryptor is built on each call under the lock, since the Aes object is shared
        // across threads.
        lock (_aes)
        {
            using var encryptor = _aes.CreateEncryptor(_aes.Key, _aes.IV);
            return encryptor.TransformFinalBlock(data, 0, data.Length);
        }
    }

    public byte[] Decrypt(byte[] data)
    {
        if (data == null || data.Length == 0)
        {
            throw new ArgumentNullException(nameof(data));
        }
        return _decryptor.Value.TransformFinalBlock(data, 0, data.Length);
    }

    private Aes CreateAes()
    {
        var aes = Aes.Create();
        // With a 128-bit block size the decoded IV must be 16 bytes, or the IV assignment throws.
        aes.KeySize = ENCRYPTION_KEY_SIZE;
        aes.BlockSize = ENCRYPTION_BLOCK_SIZE;
        aes.Key = _encryptionKey;
        aes.IV = _encryptionIV;
        return aes;
    }

    public void Dispose()
    {
        if (_decryptor != null)
        {
            foreach (var transform in _decryptor.Values)
            {
                transform?.Dispose();
            }
            _decryptor.Dispose();
        }
        _aes?.Dispose();
    }
}
