/*
 * Describes one table for Export: its name, the query and parameters that select its rows, the key
 * fields Import matches on, and an optional overwrite mode.
 */
using System.Collections.Generic;
using System.Data.SqlClient;

namespace MergeDB
{
	public class TableInfo
	{
		private OverwriteMode fOverwrite = OverwriteMode.Default;

		public TableInfo()
		{
			Parameters = new List<SqlParameter>();
		}

		public string Name
		{
			get;
			set;
		}

		public string[] KeyFields
		{
			get;
			set;
		}

		public string SqlText
		{
			get;
			set;
		}

		public OverwriteMode Overwrite
		{
			get
			{
				return fOverwrite;
			}
			set
			{
				fOverwrite = value;
			}
		}


		/// <summary>
		/// Параметры используемые в SqlText
		/// </summary>
		public List<SqlParameter> Parameters
		{
			get;
			private set;
		}
	}

	/// <summary>
	/// Stored in the file as its number; Default leaves the choice to the user on import.
	/// </summary>
	public enum OverwriteMode
	{
		Default = 0,
		Overwrite = 1,
		Skip = 2
	}
}
