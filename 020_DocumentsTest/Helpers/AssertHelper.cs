using System.IO;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace UnitTests
{
	/// <summary>Asserts the tests share: a file that must exist, two texts that must be equal (named in the message).</summary>
	public static class AssertHelper
	{
		public static void IsFileExist(string fileName)
		{
			Assert.IsTrue(File.Exists(fileName), string.Format("File '{0}' NOT FOUND!", Path.GetFullPath(fileName)));
		}

		public static void AreEqual(string expected, string actual, string name = null)
		{
			Assert.AreEqual(expected, actual, string.Format("{0} differs: expected '{1}', actual '{2}'", name ?? "value", expected, actual));
		}
	}
}
