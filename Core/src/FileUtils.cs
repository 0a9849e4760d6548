using System;

namespace Core
{
	/// <summary>
	/// Paths of the program's files.
	/// </summary>
	public static class FileUtils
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
	}
}
