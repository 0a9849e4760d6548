/*
 * Static helpers that read a processor identifier through WMI and compute a lowercase hexadecimal
 * MD5 digest of ASCII text.
 */
using System.Management;
using System.Security.Cryptography;
using System.Text;

namespace TnvedWebProvider
{
    /// <summary>
    /// Общие функции
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// Получить уникальное значение идентификатора процессора (CPU GUID) компьютера
        /// </summary>
        public static string GetCpuId()
        {
            // Stays "unknown" if the WMI query throws or finds no processor.
            string result = "unknown";
            try
            {
                ManagementObjectSearcher mbs = new ManagementObjectSearcher("select * from Win32_Processor");
                if (mbs != null)
                {
                    foreach (ManagementObject mo in mbs.Get())
                    {
                        // Only the first processor's ProcessorId is used; if the property is null,
                        // ToString throws, and the catch returns "unknown".
                        result = mo["ProcessorId"].ToString();
                        break;
                    }
                }
            }
            catch
            {
                return result;
            }

            return result;
        }

        public static string CalculateMd5Hash(string input)
        {
            MD5 md5 = MD5.Create();
            // ASCII encoding replaces any non-ASCII character with '?' before hashing.
            var inputBytes = Encoding.ASCII.GetBytes(input);
            
            byte[] hash = md5.ComputeHash(inputBytes);
            StringBuilder sb = new StringBuilder();
            
            for (int i = 0; i < hash.Length; i++)
            {
                // Each byte becomes two lowercase hex digits, so 0x0A gives "0a" and the 16-byte
                // digest gives 32 characters.
                sb.Append(hash[i].ToString("x2"));
            }

            return sb.ToString();
        }
    }
}
