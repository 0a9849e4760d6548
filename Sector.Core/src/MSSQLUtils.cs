using System;
using System.Data.SqlClient;
using System.Reflection;
using EnvironmentProvider.Base;

namespace Sector.Core
{
	/// <summary>
	/// The program's one shared SQL Server connection, opened from a .udl file.
	/// </summary>
	public static partial class MSSQLUtils
	{
		/// <summary>
		/// Null until Connect succeeds.
		/// </summary>
		public static SqlConnection Connection { get; set; }

		public static string ConnectionString { get; set; }

		/// <summary>
		/// A new (closed) connection to the same database, for work beside Connection (e.g. on another thread).
		/// </summary>
		public static SqlConnection CreateConnection()
		{
			return new SqlConnection(ConnectionString);
		}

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

		/// <summary>
		/// The program works with the cloud database; set when the connection is chosen.
		/// </summary>
		public static bool IsCloudDatabase { get; set; }

		/// <summary>
		/// Whether a TCP connection to the server of the data source ("host", "host\instance",
		/// "tcp:host,port"; port 1433 by default) opens within the timeout. Local names count as reachable.
		/// </summary>
		public static bool IsRemoteServerAccessible(string dataSource, int timeoutMilliseconds)
		{
			if (string.IsNullOrWhiteSpace(dataSource))
			{
				return false;
			}
			string host = dataSource.Trim();
			if (host.StartsWith("tcp:", StringComparison.OrdinalIgnoreCase))
			{
				host = host.Substring(4);
			}
			int port = 1433;
			int comma = host.IndexOf(',');
			if (comma >= 0)
			{
				int.TryParse(host.Substring(comma + 1).Trim(), out port);
				host = host.Substring(0, comma);
			}
			int slash = host.IndexOf('\\');
			if (slash >= 0)
			{
				host = host.Substring(0, slash);
			}
			if (host == "." || host.Equals("(local)", StringComparison.OrdinalIgnoreCase) || host.Equals("localhost", StringComparison.OrdinalIgnoreCase) || host.StartsWith("(localdb)", StringComparison.OrdinalIgnoreCase))
			{
				return true;
			}
			try
			{
				using (System.Net.Sockets.TcpClient client = new System.Net.Sockets.TcpClient())
				{
					return client.ConnectAsync(host, port).Wait(timeoutMilliseconds) && client.Connected;
				}
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// The server of the open connection is SQL Server 2005 (version 9).
		/// </summary>
		public static bool IsSqlServer2005(SqlConnection connection)
		{
			return GetServerMajorVersion(connection) == 9;
		}

		/// <summary>
		/// The server of the open connection is SQL Server 2008 (version 10) or later.
		/// </summary>
		public static bool IsSqlServer2008OrLater(SqlConnection connection)
		{
			return GetServerMajorVersion(connection) >= 10;
		}

		/// <summary>
		/// Opens the shared connection from the given connection string, or from default.udl in the
		/// program folder when it is empty. On failure Connection stays as it was, so callers try
		/// Connect next.
		/// </summary>
		public static void InitConnectionString(string connectionString)
		{
			try
			{
				if (string.IsNullOrEmpty(connectionString))
				{
					Connect();
					return;
				}
				SqlConnection connection = new SqlConnection(connectionString);
				connection.Open();
				Connection?.Dispose();
				ConnectionString = connectionString;
				Connection = connection;
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Opens the shared connection from default.udl in the program folder.
		/// </summary>
		public static void Connect()
		{
			Connect(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "default.udl"));
		}

		/// <summary>
		/// Runs a statement on the shared connection with the given parameters (null for none).
		/// </summary>
		public static int ExecuteNonQuery(string sql, System.Collections.Generic.Dictionary<string, object> parameters)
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
				return command.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// The first column of the first row of a query on the shared connection with the given parameters
		/// (null for none); null when there is no row or the value is DBNull.
		/// </summary>
		public static object GetSingleValue(string sql, System.Collections.Generic.Dictionary<string, object> parameters)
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
				object value = command.ExecuteScalar();
				return value == DBNull.Value ? null : value;
			}
		}

		/// <summary>
		/// The end of the last full backup of the connection's database from the server's history;
		/// with removable, only backups written to a removable drive count. MinValue when none.
		/// </summary>
		public static DateTime GetLastBackupDate(SqlConnection connection, bool removable)
		{
			using (SqlCommand command = new SqlCommand(
				"select f.[physical_device_name], s.[backup_finish_date] from [msdb].[dbo].[backupset] s " +
				"join [msdb].[dbo].[backupmediafamily] f on f.[media_set_id] = s.[media_set_id] " +
				"where s.[database_name] = @database and s.[type] = 'D' order by s.[backup_finish_date] desc", connection))
			{
				command.Parameters.AddWithValue("@database", connection.Database);
				using (SqlDataReader reader = command.ExecuteReader())
				{
					while (reader.Read())
					{
						if (reader.IsDBNull(1))
						{
							continue;
						}
						if (!removable || IsOnRemovableDrive(reader.IsDBNull(0) ? null : reader.GetString(0)))
						{
							return reader.GetDateTime(1);
						}
					}
				}
			}
			return DateTime.MinValue;
		}

		private static bool IsOnRemovableDrive(string path)
		{
			try
			{
				return !string.IsNullOrEmpty(path) && new System.IO.DriveInfo(System.IO.Path.GetPathRoot(path)).DriveType == System.IO.DriveType.Removable;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// The release year of the connection's server (2008 for version 10 ... 2022 for 16); 0 when unknown.
		/// </summary>
		public static int GetSqlServerVersionYear(SqlConnection connection)
		{
			switch (GetServerMajorVersion(connection))
			{
				case 10: return 2008;
				case 11: return 2012;
				case 12: return 2014;
				case 13: return 2016;
				case 14: return 2017;
				case 15: return 2019;
				case 16: return 2022;
				default: return 0;
			}
		}

		private static int GetServerMajorVersion(SqlConnection connection)
		{
			string version = connection.ServerVersion;
			int dot = version.IndexOf('.');
			return int.Parse(dot >= 0 ? version.Substring(0, dot) : version);
		}
	}
}
