using System;

namespace Manager
{
	/// <summary>
	/// One row of the catalog update history (Settings_CatalogsHistory of the catalogs database).
	/// </summary>
	public class CatalogHistoryInfo
	{
		public string Name { get; set; }

		public string Description { get; set; }

		public DateTime HistoryDate { get; set; }

		public int Version { get; set; }
	}
}
