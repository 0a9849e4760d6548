/*
 * Computes the SHA-256 of a stream and formats it in two ways: hex for
 * TicketFileUploadInfo.SHA256, and base64 for the x-amz-checksum-sha256 header that
 * CloudApiClient.Put sends.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace BrokerDataClasses.DocCloud.Helpers
{
    /// <summary>
    /// Хеш SHA-256 файлов пакета отправки.
    /// </summary>
    public static class HashHelper
    {
        /// <summary>
        /// SHA-256 содержимого потока с начала; позиция потока возвращается в начало.
        /// </summary>
        public static byte[] GetSha256(Stream stream)
        {
            // The stream must be seekable. Rewinding before and after lets the same stream be
            // hashed and then uploaded without reopening it.
            stream.Position = 0;
            using (SHA256 sha = SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(stream);
                stream.Position = 0;
                return hash;
            }
        }

        public static string Sha256ToHex(byte[] hash)
        {
            // Produces lowercase hex, two characters per byte, so a 32-byte hash gives 64
            // characters.
            var sb = new StringBuilder(hash.Length * 2);
            foreach (byte b in hash)
            {
                sb.Append(b.ToString("x2"));
            }
            return sb.ToString();
        }

        public static string Sha256ToBase64(byte[] hash)
        {
            return Convert.ToBase64String(hash);
        }
    }
}
