using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Threading.Tasks;

namespace Sector.Core
{
	public static partial class MSSQLUtils
	{
		/// <summary>
		/// Writes the first column of every row of a query on the shared connection to the writer, in row order
		/// (e.g. the XmlProperties of documents); DBNull writes nothing.
		/// </summary>
		public static void WriteCmdResult(string sql, TextWriter writer, Dictionary<string, object> parameters)
		{
			using (SqlCommand command = new SqlCommand(sql, Connection))
			{
				if (parameters != null)
				{
					foreach (var p in parameters)
					{
						command.Parameters.AddWithValue(p.Key, p.Value ?? DBNull.Value);
					}
				}
				using (SqlDataReader reader = command.ExecuteReader())
				{
					while (reader.Read())
					{
						if (!reader.IsDBNull(0))
						{
							writer.Write(Convert.ToString(reader.GetValue(0)));
						}
					}
				}
			}
		}

		/// <summary>
		/// GetSingleValue off the calling thread.
		/// </summary>
		public static Task<object> GetSingleValueAsync(string sql, Dictionary<string, object> parameters)
		{
			return Task.Run(() => GetSingleValue(sql, parameters));
		}
	}
}
