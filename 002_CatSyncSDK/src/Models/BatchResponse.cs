/*
 * Describes one catalog's synchronization payload for the client. It carries the catalog id, row
 * id and name, then its tables with their column description, data batches and deleted keys, and
 * finally the catalog's version history.
 */
using System;
using System.Collections.Generic;
using Cat.Sync.SDK.Enums;

namespace Cat.Sync.SDK.Models
{
	public class BatchResponse
	{
		public class CatalogHistoryModel
		{
			public Guid Id { get; set; }

			public DateTime Date { get; set; }

			public string Description { get; set; }

			public int Version { get; set; }

			/// <summary>
			/// Внутреннее обновление, не показываем юзеру в истории
			/// </summary>
			public bool IsInternal { get; set; }
		}

		/// <summary>
		/// Tells the client where a table's data came from. When unset it is Batcher, the first
		/// member with value 0.
		/// </summary>
		public enum TableSource
		{
			/// <summary>
			/// Данные из пересылочной выгрузки
			/// </summary>
			Batcher,

			/// <summary>
			/// Данные из кеширующей выгрузки
			/// </summary>
			Cache
		}


		public class TableModel
		{
			public string Schema { get; set; }

			public string Name { get; set; }

			public string Columns { get; set; }

			public TableSource Source { get; set; }

			public List<TableBatchModel> Batches { get; set; } = new List<TableBatchModel>();

			public List<string> Deleted { get; set; } = new List<string>();
		}

		public class TableBatchModel
		{
			public string Data { get; set; }

			public int Length { get; set; }
		}

		public class TableColumn
		{
			/// <summary>
			/// Values combine bitwise, so IsEncrypted | PrimaryKey is 10, and None (0) means no
			/// attribute is set.
			/// </summary>
			[Flags]
			public enum AttributeFlag
			{
				None = 0,
				IsObfuscated = 1,
				IsEncrypted = 2,
				IsCodeGen = 4,
				PrimaryKey = 8
			}

			public string Name { get; set; }

			public ColumnClrType ClrType { get; set; }

			public string DbType { get; set; }

			public string CharactersSize { get; set; }

			public bool IsCollated { get; set; }

			public bool IsNullable { get; set; }

			public short NumericPrecision { get; set; }

			public short NumericScale { get; set; }

			/// <summary>
			/// IsKey is its own property, and nothing in this class links it to the PrimaryKey bit
			/// of Attributes.
			/// </summary>
			public bool IsKey { get; set; }

			public AttributeFlag Attributes { get; set; }
		}


		public Guid CatalogId { get; set; }

		public long CatalogRowId { get; set; }

		public string CatalogName { get; set; }

		public List<TableModel> Tables { get; set; } = new List<TableModel>();

		public List<CatalogHistoryModel> History { get; set; } = new List<CatalogHistoryModel>();
	}
}
