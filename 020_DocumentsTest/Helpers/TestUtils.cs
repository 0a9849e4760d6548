using System.IO;

namespace DocumentsTest
{
	/// <summary>File helpers of the tests.</summary>
	public static class TestUtils
	{
		/// <summary>Deletes the file when it is there (a test's leftovers from an earlier run).</summary>
		public static void DeleteFile(string fileName)
		{
			if (File.Exists(fileName))
				File.Delete(fileName);
		}

		/// <summary>A byte count as a readable size ("12.3 MB").</summary>
		public static string ConvertSize(long bytes)
		{
			string[] units = { "B", "KB", "MB", "GB", "TB" };
			double size = bytes;
			int unit = 0;
			while (System.Math.Abs(size) >= 1024 && unit < units.Length - 1)
			{
				size /= 1024;
				unit++;
			}
			return string.Format("{0:0.#} {1}", size, units[unit]);
		}
	}
}
