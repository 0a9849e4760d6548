using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;

namespace Core
{
	/// <summary>
	/// Сжатие данных для передачи (GZip).
	/// </summary>
	public static class ZipUtils
	{
		/// <summary>
		/// Сжимает всё содержимое потока (с начала); результат — новый поток, стоящий в начале.
		/// </summary>
		public static async Task<MemoryStream> ZipStream(Stream stream)
		{
			MemoryStream result = new MemoryStream();
			stream.Position = 0;
			using (GZipStream zip = new GZipStream(result, CompressionMode.Compress, true))
			{
				await stream.CopyToAsync(zip);
			}
			result.Position = 0;
			return result;
		}
	}
}
