using System;
using System.Data.SqlClient;
using System.IO;
using System.Text;

namespace Sector.Core
{
	public static partial class MSSQLUtils
	{
		/// <summary>
		/// Writes the first column of every row of a prepared command to the stream as UTF-8 text, in row order;
		/// DBNull writes nothing. The stream is left open.
		/// </summary>
		public static void WriteCmdResult(SqlCommand command, Stream stream)
		{
			using (var writer = new StreamWriter(stream, new UTF8Encoding(false), 4096, true))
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
}
