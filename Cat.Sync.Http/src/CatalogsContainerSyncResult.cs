// Cat.Sync.Http: the outcome of a background synchronisation of the image in use.
using System.Collections.Generic;
using Cat.Sync.SQLite.SDK.Models;

namespace Cat.Sync.Http
{
    public class CatalogsContainerSyncResult
    {
        public bool HasUpdated { get; set; }

        public List<SQLiteBatchResponse.CatalogModel> CatalogsInfo { get; set; } = new List<SQLiteBatchResponse.CatalogModel>();
    }
}
