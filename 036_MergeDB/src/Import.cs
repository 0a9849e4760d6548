/*
 * Reads an exchange file written by Export and merges its rows into the database inside one
 * transaction. StartImport checks the header and reads the version and checksum, then verifies the
 * checksum against the zipped bytes. It then unzips and loads the XML, resolves each table's
 * overwrite mode and key fields, and hands each row to InsertDocument. InsertDocument builds one
 * parameterised statement per row that either deletes and re-inserts the row or inserts it only
 * when no row with the same key exists. Any exception after the transaction starts rolls back
 * every table.
 */
using System;
using System.Data;
using System.IO;
using System.Xml;
using System.Text;
using System.Data.SqlClient;
using System.ComponentModel;
using Sector.Core;
using Core;


namespace MergeDB
{
	public class Import
	{
		public event ProgressChangedEventHandler ProgressChanged;

		void DoProgressChanged(int percentage, string action)
		{
			if (ProgressChanged != null)
			{
				ProgressChanged.Invoke(this, new ProgressChangedEventArgs(percentage, action));
			}
		}

		/// <summary>
		/// rewriteExisting is the user's choice and applies only to tables whose entry in the file
		/// has no OverwriteMode.
		/// </summary>
		public void StartImport(string file, bool rewriteExisting)
		{
			SqlConnection connection = new SqlConnection();
			try
			{
				try
				{
					connection.ConnectionString = MSSQLUtils.GetConnectionString(FileUtils.GetPath() + "default.udl");
					connection.Open();
				}
				catch (SqlException exception)
				{
					// The exception is rethrown only when the connection stayed closed.
					if (connection.State == ConnectionState.Closed)
					{
						throw new Exception(string.Format("Невозможно подключиться к базе данных!\r\n{0}", exception.Message));
					}
				}

				MemoryStream zipMemStream = new MemoryStream();
				FileStream fileReader = new FileStream(file, FileMode.Open);
				try
				{
					fileReader.Position = 0;

					string sHeader = "SECTOR-3";
					// 16 bytes hold the 8-character header in UTF-16; a shorter read gives a
					// different string and fails the check.
					byte[] bytesHeader = new byte[16];
					int readed = fileReader.Read(bytesHeader, 0, bytesHeader.Length);
					if (sHeader != UnicodeEncoding.Unicode.GetString(bytesHeader, 0, readed))
					{
						throw new Exception("Не верный заголовок загружаемого файла");
					}

					byte[] bytesVersion = new byte[sizeof(int)];
					readed = fileReader.Read(bytesVersion, 0, sizeof(int));
					if (readed != sizeof(int))
					{
						throw new Exception("Невозможно прочитать версию файла");
					}
					int version = BitConverter.ToInt32(bytesVersion, 0);

					// Eight bytes are read for the checksum and compared, as a long, with the
					// value computed over the rest of the file.
					byte[] bytesCRC = new byte[sizeof(long)];
					readed = fileReader.Read(bytesCRC, 0, sizeof(long));
					if (readed != sizeof(long))
					{
						throw new Exception("Невозможно прочитать сумму crc");
					}
					long crc = BitConverter.ToInt64(bytesCRC, 0);
					
					byte[] buffer = new byte[2048];
					// Everything after the header fields is the zipped XML.
					while ((readed = fileReader.Read(buffer, 0, buffer.Length)) != 0)
					{
						zipMemStream.Write(buffer, 0, readed);
					}
					zipMemStream.Position = 0;
					long realCrc = CRC32.CRC(zipMemStream);
					if (realCrc != crc)
					{
						throw new Exception("Контрольная сумма crc сжатого потока не правильная");
					}

				}
				finally
				{
					fileReader.Close();
				}

				zipMemStream.Position = 0;
				MemoryStream xmlMemStream = new MemoryStream();
				ZipUtil.UnZipStream(zipMemStream, xmlMemStream,string.Empty);
				zipMemStream.Close();

				xmlMemStream.Position = 0;
				XmlDocument dataDoc = new XmlDocument();
				dataDoc.Load(xmlMemStream);
				xmlMemStream.Close();


				//Ищем таблицы
				XmlNodeList tableNodeList = dataDoc.SelectNodes("./Root/Tables/Table");
				if (tableNodeList == null || tableNodeList.Count == 0)
				{
					throw new Exception("Не найден ни один тэг Table");
				}

				// One transaction covers all tables, so a failure in any row also undoes the rows
				// already written for earlier tables.
				SqlTransaction transaction = connection.BeginTransaction();

				try
				{

					for (int k = 0; k < tableNodeList.Count; k++)
					{
						XmlAttribute tableNameAttr = tableNodeList[k].Attributes["Name"];

						if (tableNameAttr == null)
						{
							throw new Exception("Не найден аттрибут Name у таблицы");
						}

						string tableName = tableNameAttr.Value;

						OverwriteMode tableOverwrite = OverwriteMode.Default;
						XmlAttribute tableOverwriteAttr = tableNodeList[k].Attributes["OverwriteMode"];
						if (tableOverwriteAttr != null)
						{
							string strOverwriteMode = tableOverwriteAttr.Value;
							if (!string.IsNullOrEmpty(strOverwriteMode))
							{
								int tmpOverwriteMode = 0;
								// Text that does not parse leaves the mode at Default; any number
								// that parses is cast as is.
								if (int.TryParse(strOverwriteMode, out tmpOverwriteMode))
								{
									tableOverwrite = (OverwriteMode)tmpOverwriteMode;
								}
							}
						}

						bool tableRewriteExisting = rewriteExisting;
						// A table-level mode overrides the user's choice. 1 (Overwrite) forces
						// replacement, and any other non-zero value, such as 2 (Skip), keeps
						// existing rows. For example, the users table exported with Skip is never
						// replaced, even when the user chose rewriting.
						if (tableOverwrite != OverwriteMode.Default)
						{
							tableRewriteExisting = tableOverwrite == OverwriteMode.Overwrite;
						}

						//Получаем ключевые поля у конкретной таблицы
						XmlNode keyFildsNode = tableNodeList[k].SelectSingleNode("./KeyFields");

						if (keyFildsNode == null)
						{
							throw new Exception("Не найден тэг KeyFields у таблицы \"" + tableName + "\"");
						}

						//Перебераем ключевые поля
						string[] keyFields = new string[keyFildsNode.ChildNodes.Count];
						for (int j = 0; j < keyFildsNode.ChildNodes.Count; j++)
						{
							keyFields[j] = keyFildsNode.ChildNodes[j].Name;
						}


						//Получаем строки у конкретной таблицы
						XmlNodeList rowDataNodeList = tableNodeList[k].SelectNodes("./Rows/Row");

						// A table with no Row elements writes nothing, but its Name and KeyFields
						// tags have already been checked above.
						if (rowDataNodeList != null && rowDataNodeList.Count > 0)
						{
							for (int i = 0; i < rowDataNodeList.Count; i++)
							{
								InsertDocument(rowDataNodeList[i], tableName, keyFields, tableRewriteExisting, connection, transaction);
							}
						}
					}

					transaction.Commit();
				}
				catch (Exception exception)
				{
					transaction.Rollback();
					throw exception;
				}


				
			}
			finally
			{
				connection.Close();
			}
		}


		/// <summary>
		/// Brackets an identifier for SQL and doubles any closing bracket inside it, e.g. a]b
		/// becomes [a]]b].
		/// </summary>
		private static string QuoteName(string name)
		{
			return "[" + name.Replace("]", "]]") + "]";
		}


		private void InsertDocument(XmlNode rowNode,
										string tableName,
										string[] keyFields,
										bool rewriteExisting,
										 SqlConnection connection,
										 SqlTransaction transaction)
		{
			// A row with no cells produces no statement.
			if (rowNode.ChildNodes.Count == 0)
			{
				return;
			}

			SqlCommand command = new SqlCommand();
			command.Connection = connection;
			command.Transaction = transaction;

			StringBuilder insertTmpl = new StringBuilder();
			insertTmpl.AppendFormat("insert {0}(", QuoteName(tableName));
			StringBuilder valuesTmpl = new StringBuilder();
			valuesTmpl.Append("values(");
			StringBuilder keyFieldsTmpl = new StringBuilder();
			keyFieldsTmpl.Append("where ");

			string[] columnNames = new string[rowNode.ChildNodes.Count];

			for (int k = 0; k < rowNode.ChildNodes.Count; k++)
			{
				XmlNode columnNode = rowNode.ChildNodes[k];

				XmlAttribute columnTypeAttr = columnNode.Attributes["Type"];
				if (columnTypeAttr == null)
				{
					throw new Exception("Не найден аттрибут Type");
				}

				string typeValueStr = columnTypeAttr.Value;

				if (k != 0)
				{
					insertTmpl.Append(", ");
					valuesTmpl.Append(", ");
				}


				columnNames[k] = columnNode.Name;
				string parameterName = "@p" + k.ToString();

				insertTmpl.Append(QuoteName(columnNode.Name));
				valuesTmpl.Append(parameterName);

				SqlParameter parameter = new SqlParameter();
				parameter.ParameterName = parameterName;
				parameter.Direction = ParameterDirection.Input;
				// Both the SQL type and the value come from the column's Type attribute and its
				// text, through Converter.
				parameter.SqlDbType = Converter.GetDBType(typeValueStr);

				parameter.Value = Converter.ConvertToObject(columnNode.InnerText, typeValueStr);

				command.Parameters.Add(parameter);
			}

			insertTmpl.Append(")");
			valuesTmpl.Append(")");


			for (int i = 0; i < keyFields.Length; i++)
			{ 
				int keyFieldIndex = -1;
				for (int j = 0; j < columnNames.Length; j++)
				{
					// Key names are matched case-insensitively. A key missing from the row throws,
					// which through StartImport rolls back the whole import.
					if (keyFields[i].ToUpper() == columnNames[j].ToUpper())
					{
						keyFieldIndex = j;
						break;
					}
				}

				if (keyFieldIndex < 0)
				{
					throw new Exception("Не найдено ключевое поле \"" + keyFields[i] + "\" у таблицы \"" + tableName + "\"");
				}

				if (i > 0)
				{
					keyFieldsTmpl.Append(" and ");
				}

				// Example: columns ID and Name with key ID give "where [ID]=@p0".
				keyFieldsTmpl.AppendFormat("{0}=@p{1}", QuoteName(keyFields[i]), keyFieldIndex);
			}

			command.CommandText = insertTmpl.ToString() + "\r\n" + valuesTmpl.ToString();
			if (rewriteExisting)
			{
				// Replace mode deletes the row with the same key first and then inserts it, so the
				// file's values win.
				command.CommandText = 
					string.Format("delete {0} {1}\r\n{2}", 
					QuoteName(tableName),
					keyFieldsTmpl.ToString(), 
					command.CommandText);
			}
			else
			{
				// Keep mode runs the insert only when no row matches the key, so existing data is
				// left as it is.
				command.CommandText =
					string.Format("if(not exists(select * from {0} {1})) \r\n begin \r\n {2} \r\n end",
					QuoteName(tableName),
					keyFieldsTmpl.ToString(),
					command.CommandText);
			}

			command.ExecuteNonQuery();
		}
	}
}
