/*
 * Holds the client's preflight request: the last maintained script number and, for each catalog,
 * its id, row id, version and table ids with positions. It sends fewer fields than BatchRequest.
 */
using System;
using System.Collections.Generic;

namespace Cat.Sync.SDK.Models
{
	public class PreflightBatchRequest
	{
		public class CatalogModel
		{
			public Guid Id { get; set; }

			public long RowId { get; set; }

			public int Version { get; set; }

			public List<TableModel> Tables { get; set; } = new List<TableModel>();
		}

		public class TableModel
		{
			public Guid Id { get; set; }

			public int Position { get; set; }
		}

		/// <summary>
		/// Последний выполненный скрипт
		/// </summary>
		public int LastMaintainedScript { get; set; }

		public List<CatalogModel> Catalogs { get; set; } = new List<CatalogModel>();
	}
}
