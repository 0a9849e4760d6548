/*
 * Holds the client's batch request: the number of the last maintained script and, for each
 * catalog, its client and server row ids and versions, plus table ids with their positions.
 */
using System;
using System.Collections.Generic;

namespace Cat.Sync.SDK.Models
{
	public class BatchRequest
	{
		public class CatalogModel
		{
			public Guid Id { get; set; }

			public long ClientRowId { get; set; }

			public long? ServerRowId { get; set; }

			public int ClientVersion { get; set; }

			public int ServerVersion { get; set; }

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
