/*
 * Helpers used by StatCollector: one turns a stream into a byte array for upload bodies, and one
 * produces the MD5 hex digests used as zip passwords.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;



namespace Stat.Client
{
    public static class Utils
    {
        public static byte[] ReadFully(this System.IO.Stream input)
        {
            using (var ms = new MemoryStream())
            {
                // Copies from the stream's current position to its end. The input is neither
                // rewound nor disposed.
                input.CopyTo(ms);
                return ms.ToArray();
            }
        }

		public static string CalculateMd5Hash(string input)
        {
            // step 1, calculate MD5 hash from input
            MD5 md5 = System.Security.Cryptography.MD5.Create();
            // ASCII encoding turns each non-ASCII character into '?', so such inputs hash the same
            // as their '?' versions.
            byte[] inputBytes = System.Text.Encoding.ASCII.GetBytes(input);
            byte[] hash = md5.ComputeHash(inputBytes);

            // step 2, convert byte array to hex string
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                // "x2" writes two lowercase hex digits per byte, so the 16-byte MD5 becomes 32
                // characters.
                sb.Append(hash[i].ToString("x2"));
            }
            return sb.ToString();
        }
    }
}
