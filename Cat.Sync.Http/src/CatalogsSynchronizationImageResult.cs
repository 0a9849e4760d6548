// Cat.Sync.Http: the outcome of synchronising a catalogue image with the server.
using System.Collections.Generic;
using Cat.Sync.SQLite.SDK.Models;

namespace Cat.Sync.Http
{
    public class CatalogsSynchronizationImageResult
    {
        public enum ResultState
        {
            Complete,
            SomeError,
            Incompatible,
            NotEnoughSpace,
            NoInternet
        }

        public ResultState State { get; set; }

        public CatalogImageInfo Image { get; set; }

        /// <summary>
        /// The catalogues the synchronisation updated, with their history; empty when nothing was updated.
        /// </summary>
        public List<SQLiteBatchResponse.CatalogModel> Catalogs { get; set; } = new List<SQLiteBatchResponse.CatalogModel>();
    }
}
