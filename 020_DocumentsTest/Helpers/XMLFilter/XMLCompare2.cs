using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace UnitTests.XMLFilter
{
	/// <summary>Element lookups by local name (namespaces ignored) and a value comparison with a message.</summary>
	public static class XMLCompare2
	{
		public static List<XElement> GetNodeList(XDocument doc, string localName)
		{
			return doc.Descendants().Where(e => e.Name.LocalName == localName).ToList();
		}

		/// <summary>
		/// The first processing instruction inside the element (e.g. &lt;?Data InvoiceCostTS="1.5"?&gt;) as an element named
		/// by its target, with its pseudo-attributes as attributes; null when there is none.
		/// </summary>
		public static XElement GetPI(XElement element)
		{
			XProcessingInstruction pi = element.DescendantNodes().OfType<XProcessingInstruction>().FirstOrDefault();
			if (pi == null)
				return null;
			return XElement.Parse("<" + pi.Target + " " + pi.Data + " />");
		}

		public static XElement GetNode(XElement parent, string localName)
		{
			return parent?.DescendantsAndSelf().FirstOrDefault(e => e.Name.LocalName == localName);
		}

		public static XAttribute GetAttribute(XElement element, string localName)
		{
			return element?.Attributes().FirstOrDefault(a => a.Name.LocalName == localName);
		}

		/// <summary>
		/// Compares the node's text (attr empty) or the node's attribute in both elements;
		/// false with a message naming the node when they differ or one side lacks it.
		/// </summary>
		public static bool CompareValues(XElement original, XElement current, string node, string attr, out string message)
		{
			XElement n1 = GetNode(original, node);
			XElement n2 = GetNode(current, node);
			string v1 = string.IsNullOrEmpty(attr) ? n1?.Value : GetAttribute(n1, attr)?.Value;
			string v2 = string.IsNullOrEmpty(attr) ? n2?.Value : GetAttribute(n2, attr)?.Value;
			string name = string.IsNullOrEmpty(attr) ? node : node + "@" + attr;
			if (v1 == null || v2 == null)
			{
				message = string.Format("{0}: absent in {1}", name, v1 == null ? "original" : "current");
				return v1 == v2;
			}
			message = v1 == v2 ? "" : string.Format("{0}: expected '{1}', actual '{2}'", name, v1, v2);
			return v1 == v2;
		}
	}
}
