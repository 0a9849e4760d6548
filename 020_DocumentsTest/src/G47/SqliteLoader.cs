/*
 * Copies the native SQLite library embedded in this test assembly to runtimes/win-x64/native under
 * the base directory. AssemblyInitialize makes the test framework call it once, before any test in
 * the assembly runs.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace DocumentsTest.G47
{
	using System.IO;
	using System.Reflection;
	using Microsoft.VisualStudio.TestTools.UnitTesting;


	public static class SqliteLoader
	{
		private const string NativeLibraryFileName = "e_sqlite3.dll";
		private const string RuntimeEnvironmentRid = "win-x64";

		[AssemblyInitialize]
		public static void ExtractNativeLibrary()
		{
			var assembly = typeof(SqliteLoader).Assembly;
			const string resourceName = "DocumentsTest." + NativeLibraryFileName;
			var dstFolderPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "runtimes", RuntimeEnvironmentRid, "native");
			var dstPath = Path.Combine(dstFolderPath, NativeLibraryFileName);

			if (!Directory.Exists(dstFolderPath))
				Directory.CreateDirectory(dstFolderPath);

			// An existing file is left as it is, so repeated calls copy nothing.
			if (!File.Exists(dstPath))
			{
				using (var res = assembly.GetManifestResourceStream(resourceName))
				using (var file = new FileStream(dstPath, FileMode.Create, FileAccess.Write))
					res.CopyTo(file);
			}
		}
	}
}
