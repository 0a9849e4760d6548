using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace UnitTests
{
	/// <summary>
	/// Compares two XML files and asserts they hold the same data: CompareXMLFull walks both trees
	/// side by side (same names, attributes and texts in the same order); CompareXMLWithFind looks up
	/// each element of the first file by its path among the second file's elements, so order may differ.
	/// </summary>
	public class XMLComparer
	{
		private readonly string fFile1;
		private readonly string fFile2;

		public XMLComparer(string file1, string file2)
		{
			fFile1 = file1;
			fFile2 = file2;
		}

		public void CompareXMLFull()
		{
			XDocument d1 = XDocument.Load(fFile1);
			XDocument d2 = XDocument.Load(fFile2);
			CompareElements(d1.Root, d2.Root);
		}

		/// <param name="ignoreEmpty">elements of the first file without text or children are not looked for</param>
		public void CompareXMLWithFind(bool ignoreEmpty)
		{
			XDocument d1 = XDocument.Load(fFile1);
			XDocument d2 = XDocument.Load(fFile2);
			var found = d2.Descendants().GroupBy(PathOf).ToDictionary(g => g.Key, g => g.Select(e => e.Value).ToList());
			foreach (XElement e in d1.Descendants().Where(x => !x.HasElements))
			{
				if (ignoreEmpty && string.IsNullOrEmpty(e.Value))
					continue;
				string path = PathOf(e);
				List<string> values;
				Assert.IsTrue(found.TryGetValue(path, out values), string.Format("Element '{0}' not found in '{1}'", path, fFile2));
				Assert.IsTrue(values.Contains(e.Value), string.Format("Element '{0}': value '{1}' not found in '{2}'", path, e.Value, fFile2));
			}
		}

		private static string PathOf(XElement e)
		{
			return string.Join("/", e.AncestorsAndSelf().Reverse().Select(a => a.Name.LocalName));
		}

		private static void CompareElements(XElement e1, XElement e2)
		{
			string path = PathOf(e1);
			Assert.AreEqual(e1.Name.LocalName, e2.Name.LocalName, "Element name at " + path);
			foreach (XAttribute a in e1.Attributes())
			{
				XAttribute b = e2.Attribute(a.Name);
				Assert.IsNotNull(b, string.Format("Attribute '{0}' absent at {1}", a.Name, path));
				Assert.AreEqual(a.Value, b.Value, string.Format("Attribute '{0}' at {1}", a.Name, path));
			}
			List<XElement> c1 = e1.Elements().ToList();
			List<XElement> c2 = e2.Elements().ToList();
			Assert.AreEqual(c1.Count, c2.Count, "Child count at " + path);
			if (c1.Count == 0)
				Assert.AreEqual(e1.Value, e2.Value, "Value at " + path);
			for (int i = 0; i < c1.Count; i++)
				CompareElements(c1[i], c2[i]);
		}
	}
}
