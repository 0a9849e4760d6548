using System;

namespace Core
{
	/// <summary>
	/// Paths of the program's files.
	/// </summary>
	public static partial class FileUtils
	{
		/// <summary>
		/// The program's folder, ending with a separator, so callers append file names to it.
		/// </summary>
		public static string GetPath()
		{
			return AppDomain.CurrentDomain.BaseDirectory;
		}

		/// <summary>
		/// The folder of the catalogue images: %LOCALAPPDATA%\Sector\Catalogs.
		/// </summary>
		public static string GetCatalogsPath()
		{
			return System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Sector", "Catalogs");
		}

		/// <summary>
		/// Writes the text of a document file (.xd3) in UTF-8.
		/// </summary>
		public static void WriteXD3(string fileName, string text)
		{
			System.IO.File.WriteAllText(fileName, text, System.Text.Encoding.UTF8);
		}
	}
}
