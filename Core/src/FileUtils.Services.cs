namespace Core
{
	public static partial class FileUtils
	{
		/// <summary>
		/// The text of a document file (.xd3), as WriteXD3 writes it (UTF-8).
		/// </summary>
		public static string ReadXD3(string fileName)
		{
			return System.IO.File.ReadAllText(fileName, System.Text.Encoding.UTF8);
		}

		/// <summary>
		/// Writes a document file (.xd3) with the text of another file (the document written to a temporary file).
		/// </summary>
		public static void WriteXD3FromFile(string fileName, string sourceFileName)
		{
			WriteXD3(fileName, System.IO.File.ReadAllText(sourceFileName, System.Text.Encoding.UTF8));
		}
	}
}
