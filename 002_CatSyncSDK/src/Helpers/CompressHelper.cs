using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace Cat.Sync.SDK.Helpers
{
	public class CompressHelper
	{
		/// <summary>
		/// Сжать строку в gzip
		/// </summary>
		/// <param name="minLengthToCompress">Минимальная длина данных для сжатия. Меньшее - возвращается как есть</param>
		public static string Compress(string s, uint minLengthToCompress = default)
		{
			if (s is null)
				throw new ArgumentNullException(nameof(s),"Строка, поданная на сжатие, не может быть null");

			// UTF-16 gives two bytes per char, so minLengthToCompress counts bytes: "abc" is 6
			// bytes.
			var bytes = Encoding.Unicode.GetBytes(s);
			var compressed = Compress(bytes, minLengthToCompress);
			// Short input skips gzip, so this Base64 may hold raw UTF-16; only TryDecompress
			// accepts both forms.
			var result = Convert.ToBase64String(compressed);

			return result;
		}

		/// <summary>
		/// Сжать байты в gzip
		/// </summary>
		/// <param name="minLengthToCompress">Минимальная длина данных для сжатия. Меньшее - возвращается как есть</param>
		public static byte[] Compress(byte[] bytes, uint minLengthToCompress = default)
		{
			if (bytes is null)
				throw new ArgumentNullException(nameof(bytes), "Набор байтов, поданный на сжатие, не может быть null");

			// Zero means always compress; otherwise data shorter than the limit is returned as the
			// same array.
			if (minLengthToCompress != default &&
				bytes.Length < minLengthToCompress)
				return bytes;

			using var source = new MemoryStream(bytes);
			using var destination = new MemoryStream();
			// The gzip stream must be disposed before ToArray so the trailer is written; ToArray
			// still works on the closed MemoryStream.
			using (var zip = new GZipStream(destination, CompressionMode.Compress))
				source.CopyTo(zip);

			var buffer = destination.ToArray();
			return buffer;
		}

		/// <summary>
		/// Распаковать строку из gzip
		/// </summary>
		public static string Decompress(string s)
		{
			if (s is null)
				throw new ArgumentNullException(nameof(s), "Строка, поданная на распаковку, не может быть null");

			// Throws FormatException on text that is not valid Base64.
			var compressed = Convert.FromBase64String(s);
			var bytes = Decompress(compressed);
			var result = Encoding.Unicode.GetString(bytes);

			return result;
		}

		/// <summary>
		/// Распаковать набор байтов из gzip
		/// </summary>
		public static byte[] Decompress(byte[] bytes)
		{
			if (bytes is null)
				throw new ArgumentNullException(nameof(bytes), "Набор байтов, поданный на распаковку, не может быть null");

			using var source = new MemoryStream(bytes);
			using var destination = new MemoryStream();
			// Disposing the gzip stream also closes source; destination is read after, which
			// MemoryStream allows.
			using (var zip = new GZipStream(source, CompressionMode.Decompress))
				zip.CopyTo(destination);

			var buffer = destination.ToArray();
			return buffer;
		}

		/// <summary>
		/// Попытаться распаковать строку из gzip
		/// </summary>
		public static string TryDecompress(string s)
		{
			// Null passes through instead of throwing, unlike Decompress.
			if (s is null)
				return null;

			var compressed = Convert.FromBase64String(s);
			var bytes = TryDecompress(compressed);

			var result = Encoding.Unicode.GetString(bytes);
			return result;
		}

		/// <summary>
		/// Попытаться распаковать набор байтов из gzip
		/// </summary>
		public static byte[] TryDecompress(byte[] bytes)
		{
			if (bytes is null)
				return null;

			// 0x1f 0x8b is the gzip header; anything else, including two or fewer bytes, is
			// returned unchanged.
			if (bytes.Length <= 2 ||
				bytes[0] != 0x1f ||
				bytes[1] != 0x8b)
				return bytes;

			return Decompress(bytes);
		}
	}
}
