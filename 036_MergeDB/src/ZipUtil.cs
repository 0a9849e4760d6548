using System.IO;
using System.Linq;
using Ionic.Zip;

namespace MergeDB
{
	/// <summary>
	/// Сжатие потока в zip-архив с одним элементом и обратно (DotNetZip).
	/// </summary>
	public static class ZipUtil
	{
		/// <summary>
		/// Пишет в outStream архив с одним элементом entryName; пустой пароль - без шифрования.
		/// outStream остается открытым.
		/// </summary>
		public static void ZipStream(Stream inStream, Stream outStream, string entryName, string password)
		{
			using (ZipFile zip = new ZipFile())
			{
				if (!string.IsNullOrEmpty(password))
				{
					zip.Password = password;
				}
				zip.AddEntry(entryName, inStream);
				zip.Save(outStream);
			}
		}

		/// <summary>
		/// Распаковывает первый элемент архива из inStream в outStream.
		/// </summary>
		public static void UnZipStream(Stream inStream, Stream outStream, string password)
		{
			using (ZipFile zip = ZipFile.Read(inStream))
			{
				ZipEntry entry = zip.Entries.FirstOrDefault();
				if (entry == null)
				{
					throw new InvalidDataException("Архив не содержит данных");
				}
				if (string.IsNullOrEmpty(password))
				{
					entry.Extract(outStream);
				}
				else
				{
					entry.ExtractWithPassword(outStream, password);
				}
			}
		}
	}
}
