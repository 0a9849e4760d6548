using System.Security.Cryptography;
using System.Text;
using Isdoc_lib;

namespace Sector.Account.Helpers
{
    /// <summary>
    /// Хеши данных оборудования: идентификатор станции (шестнадцатеричная строка хеша UTF-8 текста)
    /// и CRC32 (017's CRC32) для идентификатора виртуального ключа.
    /// </summary>
    internal static class HashHelper
    {
        internal enum HashMethod
        {
            SHA1
        }

        internal static string GetHash(HashMethod method, string value)
        {
            using (HashAlgorithm algorithm = HashAlgorithm.Create(method.ToString()))
            {
                byte[] hash = algorithm.ComputeHash(Encoding.UTF8.GetBytes(value));
                var sb = new StringBuilder();
                foreach (byte b in hash)
                {
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }

        internal static long CRC(string value)
        {
            return CRC32.CRC(value);
        }
    }
}
