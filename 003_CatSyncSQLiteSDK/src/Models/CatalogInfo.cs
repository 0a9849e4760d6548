/*
 * Holds catalog and table position data. The two Guid values are stored as strings and parsed on
 * every read, so reading one throws when its string is unset or malformed.
 */
using System;

namespace Cat.Sync.SQLite.SDK.Models
{
    class CatalogInfo
    {
        string CatalogIdStr { get; set; }
        public Guid CatalogId { get => new Guid(this.CatalogIdStr); private set => this.CatalogIdStr = value.ToString(); }
        public long CatalogRowId { get; set; }
        public int CatalogVersion { get; set; }
        string TableIdStr { get; set; }
        public Guid TableId { get => new Guid(this.TableIdStr); private set => this.TableIdStr = value.ToString(); }
        public int TablePosition { get; set; }
    }
}
