using System;
using System.IO;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace UnitTests
{
	/// <summary>
	/// Base of the document tests: the folders the tests read from and the MSTest context.
	/// The folders come from a known place, not from MSTest deployment: the program folder is the
	/// folder of the test assembly, the documents folder is its TestDocuments subfolder
	/// (DOCUMENTSTEST_DOCUMENTS / DOCUMENTSTEST_APP point them elsewhere).
	/// </summary>
	public class BaseTest
	{
		/// <summary>Folder of the test documents (TestDocuments).</summary>
		public static string fDocPath = Environment.GetEnvironmentVariable("DOCUMENTSTEST_DOCUMENTS")
			?? Path.Combine(AppFolder(), "TestDocuments");

		/// <summary>Program folder, with a trailing separator (callers append relative paths to it).</summary>
		public static string fAppPath = AppFolder();

		public TestContext TestContext { get; set; }

		private static string AppFolder()
		{
			string folder = Environment.GetEnvironmentVariable("DOCUMENTSTEST_APP")
				?? Path.GetDirectoryName(typeof(BaseTest).Assembly.Location);
			return folder.EndsWith(Path.DirectorySeparatorChar.ToString()) ? folder : folder + Path.DirectorySeparatorChar;
		}
	}
}
