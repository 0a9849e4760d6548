namespace Core
{
	public static partial class FileUtils
	{
		/// <summary>
		/// Writes an accountant report file (.sbuh) with the content of another file (the report
		/// written to a temporary file); an existing file is replaced.
		/// </summary>
		public static void WriteSbuhFromFile(string fileName, string sourceFileName)
		{
			System.IO.File.Copy(sourceFileName, fileName, true);
		}
	}
}
