using System;
using System.Collections.Generic;

namespace Cat.Sync.SDK.Models
{
	public class PreflightBatchResponse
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
		/// New members go at the end, since unset or numeric states map by position, e.g. default
		/// is Available (0).
		/// </summary>
		public enum ResponseState
		{
			/// <summary>
			/// Доступны новые версии справочников для обновления
			/// </summary>
			Available,

			/// <summary>
			/// Справочники обновлены
			/// </summary>
			UpToDate,

			/// <summary>
			/// Ошибка
			/// </summary>
			Error,

			/// <summary>
			/// На сервере необходимо обновление
			/// </summary>
			SchemaMismatch,

			/// <summary>
			/// Нет интернета
			/// </summary>
			NoInternetAccess
		}

		/// <summary>
		/// Parameterless constructor lets deserializers create the object alongside the state
		/// constructor.
		/// </summary>
		public PreflightBatchResponse() { }

		public PreflightBatchResponse(ResponseState state) => State = state;

		public ResponseState State { get; set; }

		public string ErrorMessage { get; set; }

		/// <summary>
		/// Последний выполненный скрипт
		/// </summary>
		public int LastMaintainedScript { get; set; }

		public List<CatalogModel> Catalogs { get; set; } = new List<CatalogModel>();
	}
}
