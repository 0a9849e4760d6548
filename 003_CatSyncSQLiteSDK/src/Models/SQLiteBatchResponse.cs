/*
 * The SQLite batch result: an error message, the generated batch definition text, and the received
 * catalogs with their history. Collections start as empty lists, so callers can add to them
 * without null checks.
 */
using System;
using System.Collections.Generic;

namespace Cat.Sync.SQLite.SDK.Models
{
    public class SQLiteBatchResponse : Cat.Sync.SDK.Models.BatchResponseBase
    {
        public string ErrorMessage { get; set; }
        public List<CatalogModel> Catalogs { get; set; } = new List<CatalogModel>();
        public string BatchDefinition { get; set; }

        public class CatalogModel
        {
            public Guid Id { get; set; }
            public string Name { get; set; }
            public List<CatalogHistoryModel> History { get; set; } = new List<CatalogHistoryModel>();
        }

        public class CatalogHistoryModel
        {
            public DateTime Date { get; set; }
            public string Description { get; set; }
            public int Version { get; set; }
        }
    }
}
