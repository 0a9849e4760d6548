/*
 * Writes the rows selected by each TableInfo query into an XML document and saves it as a
 * compressed exchange file that Import reads back. For each table it records the name, the
 * optional overwrite mode, the key field names and every row. Each cell is stored as an element
 * named after its column, carrying the .NET type name and the Converter text. The database
 * connection is closed before the file is written. The file holds the UTF-16 header "SECTOR-3" (16
 * bytes), a 4-byte version number 1, the checksum of the zipped XML, then the zipped bytes.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.ComponentModel;
using Sector.Core;
using Core;



namespace MergeDB
{
	public class Export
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
		/// Throws before the database is touched when the list is null or empty. A table without
		/// key fields stops the export with an exception before its query runs. No file is created
		/// in either case, because the file is written only after the loop.
		/// </summary>
		public void StartExport(string file, List<TableInfo> tableList)
		{
			if (tableList == null)
			{
				throw new Exception("StartExport: tableList не может быть null");
			}

			if (tableList.Count == 0)
			{
				throw new Exception("StartExport: tableList не может быть пустым");
			}

			//Открываем xml документ
			XmlDocument dataDoc = new XmlDocument();

			//Соединяемся к к базе данных
			SqlConnection connection = new SqlConnection();


			try
			{
				try
				{
					// The connection string comes from default.udl in the directory returned by
					// FileUtils.GetPath; Import reads the same file.
					connection.ConnectionString = MSSQLUtils.GetConnectionString(FileUtils.GetPath() + "default.udl");
					connection.Open();
				}
				catch (SqlException exception)
				{
					throw new Exception(string.Format("Невозможно подключиться к базе данных!\r\n{0}", exception.Message));
				}

				//Создаем корневой эдемент
				XmlNode rootNode = dataDoc.CreateElement("Root");
				dataDoc.AppendChild(rootNode);


				//Создаем элемент Tables (таблицы)
				XmlNode tablesNode = dataDoc.CreateElement("Tables");
				rootNode.AppendChild(tablesNode);

				//Перебираем все таблицы переданые в коллекции
				for (int i = 0; i < tableList.Count; i++)
				{
					//Создает элемент Table (таблица)
					XmlNode tableNode = dataDoc.CreateElement("Table");
					tablesNode.AppendChild(tableNode);

					//Создает аттрибут Name (название) и добавляем туда значение
					XmlAttribute tableNameAttr = dataDoc.CreateAttribute("Name");
					tableNameAttr.Value = tableList[i].Name;
					tableNode.Attributes.Append(tableNameAttr);

					// Default is left out so that Import falls back to the mode the user chose;
					// only Overwrite (1) or Skip (2) is stored, as its number.
					if (tableList[i].Overwrite != OverwriteMode.Default)
					{
						XmlAttribute tableOverwriteMode = dataDoc.CreateAttribute("OverwriteMode");
						tableOverwriteMode.Value = ((int)tableList[i].Overwrite).ToString();
						tableNode.Attributes.Append(tableOverwriteMode);
					}

					if (tableList[i].KeyFields == null || tableList[i].KeyFields.Length == 0)
					{
						throw new Exception("Не заданы ключевые поля у таблицы \"" + tableList[i].Name + "\"");
					}

					//Добавляем секцию ключевых полей
					XmlNode keyFieldsNode = dataDoc.CreateElement("KeyFields");
					tableNode.AppendChild(keyFieldsNode);

					foreach (string keyField in tableList[i].KeyFields)
					{
						// Each key field becomes an empty element named after the field; Import
						// reads these names back as the columns to match on.
						XmlNode keyFieldNode = dataDoc.CreateElement(keyField);
						keyFieldsNode.AppendChild(keyFieldNode);
					}

					XmlNode rowsNode = dataDoc.CreateElement("Rows");
					tableNode.AppendChild(rowsNode);

					//Создаем командный объект
					SqlCommand command = new SqlCommand();
					command.Connection = connection;
					command.CommandText = tableList[i].SqlText;

					//Добавляем параметры в командный объект
					command.Parameters.Clear();
					// These parameters supply the values, such as @StartDate, that SqlText refers
					// to.
					foreach (SqlParameter parameter in tableList[i].Parameters)
					{
						command.Parameters.Add(parameter);
					}

					DataTable dataTable = new DataTable();

					SqlDataAdapter adapter = new SqlDataAdapter(command);
					adapter.Fill(dataTable);

					for (int j = 0; j < dataTable.Rows.Count; j++)
					{
						XmlNode rowNode = dataDoc.CreateElement("Row");
						rowsNode.AppendChild(rowNode);

						DataRow dataRow = dataTable.Rows[j];
						foreach (DataColumn column in dataTable.Columns)
						{
							XmlNode columnNode = dataDoc.CreateElement(column.ColumnName);
							rowNode.AppendChild(columnNode);

							XmlAttribute columnTypeAttr = dataDoc.CreateAttribute("Type");
							// Full type name, e.g. "System.Int32", which Converter later resolves
							// with Type.GetType on import.
							columnTypeAttr.Value = column.DataType.ToString();
							columnNode.Attributes.Append(columnTypeAttr);

							columnNode.InnerText = Converter.ConvertToString(dataRow[column]);
						}
					}

				}
			}
			finally
			{
				connection.Close();
			}



			

			//Открываем поток для xml
			MemoryStream xmlMemStream = new MemoryStream();

			//Сохраняем xml документ в поток
			dataDoc.Save(xmlMemStream);
			// Rewinds after saving so the zip step reads the XML from the start.
			xmlMemStream.Position = 0;

			//Выполняем компресию потока
			MemoryStream zipMemStream = new MemoryStream();
			ZipUtil.ZipStream(xmlMemStream, zipMemStream, "file",string.Empty);
			zipMemStream.Position = 0;

			//Открываем файл на запись

			FileStream fileWriter = new FileStream(file, FileMode.Create);
			//Записываем заголовок
			string sHeader = "SECTOR-3";
			byte[] bytesHeader = System.Text.UnicodeEncoding.Unicode.GetBytes(sHeader);
			fileWriter.Write(bytesHeader, 0, bytesHeader.Length);

			//Записываем версию
			byte[] bytesVersion = BitConverter.GetBytes(1);
			fileWriter.Write(bytesVersion, 0, bytesVersion.Length);

			//Записываем контрольнсую сумму crc zip потока
			byte[] bytesCRC = BitConverter.GetBytes(CRC32.CRC(zipMemStream));
			// The checksum covers the zipped bytes, not the XML. CRC32.CRC reads the stream, which
			// is why it is rewound again before the copy below.
			fileWriter.Write(bytesCRC, 0, bytesCRC.Length);


			//Записываем zip-сжатый поток в файл
			zipMemStream.Position = 0;
			// Copies the zipped stream in 2048-byte blocks directly after the header fields.
			byte[] buffer = new byte[2048];
			int bytesRead = 0;
			while ((bytesRead = zipMemStream.Read(buffer, 0, buffer.Length)) != 0)
			{
				fileWriter.Write(buffer, 0, bytesRead);
			}

			fileWriter.Flush();
			fileWriter.Close();

			zipMemStream.Close();
			xmlMemStream.Close();

		} 
	}
}
