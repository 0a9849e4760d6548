/*
 * An image request with an optional version and a target directory.
 */
using System;

namespace Cat.Sync.SQLite.SDK.Models
{
    public class SQLiteImageRequest
    {
        public int? Version { get; set; }
        public string Directory { get; set; }
    }
}
