namespace Manager
{
	/// <summary>
	/// One entry of the news page: a program release or one day of catalog updates.
	/// </summary>
	public class HistoryInfo
	{
		/// <summary>
		/// Program version; empty for catalog updates.
		/// </summary>
		public string ver { get; set; }

		/// <summary>
		/// Date as dd.MM.yyyy.
		/// </summary>
		public string pDate { get; set; }

		/// <summary>
		/// HTML shown under the heading.
		/// </summary>
		public string desc { get; set; }

		public bool isCatalogsSynchronization { get; set; }
	}
}
