using System;
using System.Data.SqlClient;
using System.Reflection;
using EnvironmentProvider.Base;

namespace Sector.Core
{
	/// <summary>
	/// The program's one shared SQL Server connection, opened from a .udl file.
	/// </summary>
	public static class MSSQLUtils
	{
		/// <summary>
		/// Null until Connect succeeds.
		/// </summary>
		public static SqlConnection Connection { get; set; }

		public static string ConnectionString { get; set; }

		/// <summary>
		/// Turns the .udl file into a SqlClient connection string (010's Udl).
		/// </summary>
		public static string GetConnectionString(string udlFile)
		{
			return Udl.GetConnectionString(udlFile);
		}

		/// <summary>
		/// Reads the .udl file and opens the shared connection; a previous connection is closed.
		/// </summary>
		public static void Connect(string udlFile)
		{
			string connectionString = GetConnectionString(udlFile);
			SqlConnection connection = new SqlConnection(connectionString);
			connection.Open();
			if (Connection != null)
			{
				Connection.Dispose();
			}
			ConnectionString = connectionString;
			Connection = connection;
		}

		/// <summary>
		/// Deletes the object's row from its [SaveClass] table by its key.
		/// </summary>
		public static void DeleteObj(SaveObject obj)
		{
			if (obj == null)
			{
				return;
			}
			SaveClassAttribute saveClass = SaveObject.GetSaveClass(obj.GetType());
			PropertyInfo key = SaveObject.GetKeyProperty(obj.GetType());
			using (SqlCommand command = new SqlCommand("delete from [" + saveClass.TableName + "] where [" + key.Name + "] = @key", Connection))
			{
				command.Parameters.AddWithValue("@key", obj.StoredKey ?? key.GetValue(obj, null) ?? DBNull.Value);
				command.ExecuteNonQuery();
			}
		}
	}
}
