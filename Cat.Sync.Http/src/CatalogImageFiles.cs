// Cat.Sync.Http: the names of catalogue image files and their hash.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.RegularExpressions;

namespace Cat.Sync.Http
{
    /// <summary>
    /// A delivered image (shipped beside the program or served) is named catalogs_{struct version}_{SHA-256 of the file}.db;
    /// an image kept in the catalogues folder is named {environment}_{struct version}_{UTC time, yyyyMMddHHmmssfff}.db.
    /// </summary>
    internal static class CatalogImageFiles
    {
        /// <summary>
        /// A parsed delivered name. Hash keeps the hex text as written in the name, and HashMatches
        /// compares it ignoring case.
        /// </summary>
        internal class Delivered
        {
            public string FullName { get; set; }
            public int StructVersion { get; set; }
            public string Hash { get; set; }
        }

        /// <summary>
        /// An image in the catalogues folder, with Date read from the 17 digits of its name.
        /// </summary>
        internal class Kept
        {
            public CatalogImageInfo Image { get; set; }
            public DateTime Date { get; set; }
        }

        /// <summary>
        /// Seventeen digits down to milliseconds, matching the \d{17} that ParseKept expects.
        /// </summary>
        private const string DateFormat = "yyyyMMddHHmmssfff";

        /// <summary>
        /// Anchored at both ends and tested against the file name only; 64 hex digits is the length
        /// of a SHA-256 digest.
        /// </summary>
        private static readonly Regex DeliveredName = new Regex(@"^catalogs_(\d+)_([0-9a-fA-F]{64})\.db$");

        /// <summary>
        /// Returns null for a name that doesn't fit the pattern. A version number too large for int
        /// throws OverflowException instead.
        /// </summary>
        public static Delivered ParseDelivered(string fullName)
        {
            var match = DeliveredName.Match(Path.GetFileName(fullName));
            return match.Success
                ? new Delivered { FullName = fullName, StructVersion = int.Parse(match.Groups[1].Value), Hash = match.Groups[2].Value }
                : null;
        }

        public static Kept ParseKept(string fullName, string environment)
        {
            // The environment is escaped, so its regex characters match literally. Seventeen
            // digits that are not a valid time (a month of 13, say) make ParseExact throw
            // FormatException.
            var match = Regex.Match(Path.GetFileName(fullName), "^" + Regex.Escape(environment) + @"_(\d+)_(\d{17})\.db$");
            return match.Success
                ? new Kept
                {
                    Image = new CatalogImageInfo { FullName = fullName, StructVersion = int.Parse(match.Groups[1].Value) },
                    Date = DateTime.ParseExact(match.Groups[2].Value, DateFormat, CultureInfo.InvariantCulture)
                }
                : null;
        }

        /// <summary>
        /// Names of other environments and delivered names parse to null and are dropped. The list
        /// is in file system order, so callers sort it by Date.
        /// </summary>
        public static List<Kept> GetKept(string catalogsPath, string environment)
        {
            return Directory.GetFiles(catalogsPath, "*.db").Select(p => ParseKept(p, environment)).Where(p => p != null).ToList();
        }

        /// <summary>
        /// The inverse of ParseKept. The date is formatted as given, so callers pass UTC.
        /// </summary>
        public static string KeptName(string catalogsPath, string environment, int structVersion, DateTime date)
        {
            return Path.Combine(catalogsPath, $"{environment}_{structVersion}_{date.ToString(DateFormat, CultureInfo.InvariantCulture)}.db");
        }

        /// <summary>
        /// Reads the whole file and throws if it can't be opened. The digest becomes lowercase hex,
        /// compared ignoring case.
        /// </summary>
        public static bool HashMatches(string fullName, string hash)
        {
            using var sha = SHA256.Create();
            using var stream = File.OpenRead(fullName);
            var actual = string.Concat(sha.ComputeHash(stream).Select(p => p.ToString("x2")));
            return string.Equals(actual, hash, StringComparison.OrdinalIgnoreCase);
        }
    }
}
