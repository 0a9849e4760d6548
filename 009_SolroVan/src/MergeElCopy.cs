/*
 * Builds a merged copy of an ElCopy XML document from a template and leaves both inputs unchanged.
 * Elements are paired only by the chain of local names from the root, so namespaces and sibling
 * position are ignored and the first match wins. Merge first replaces the attributes on each
 * paired element, then walks the template in pre-order and imports any element whose path is
 * missing, together with its whole subtree.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace SolroVan
{
    public class MergeElCopy
    {
        /// <summary>
        /// Merges an ElCopy file with the master one, copying the template's
        /// attributes onto matching nodes and adding nodes missing from the ElCopy.
        /// </summary>
        /// <param name="templateDocument">Master/Template file.</param>
        /// <param name="elCopy">ElCopy file.</param>
        /// <returns>Merged result.</returns>
        public static XmlDocument Merge(XmlDocument templateDocument, XmlDocument elCopy)
        {
            XmlDocument elCopyResult = elCopy.Clone() as XmlDocument;
            CopyAttributesFromTemplate(templateDocument, elCopyResult);
            AddNodesFromTemplate(templateDocument.DocumentElement, elCopyResult);
            return elCopyResult;
        }

        private static void CopyAttributesFromTemplate(XmlDocument templateDocument, XmlNode elCopyResult)
        {
            if (elCopyResult is XmlDocument)
            {
                CopyAttributesFromTemplate(templateDocument, (elCopyResult as XmlDocument).DocumentElement);
                return;
            }

            // Text and comment nodes put '#text' or '#comment' into the path, which no element
            // matches, so they stop here. An element with no template match also stops here, and
            // its descendants keep their attributes.
            XmlNode templateNode = GetNodeFromDocument(elCopyResult, templateDocument);
            if (templateNode == null)
            {
                return;
            }

            CopyAttributes(templateNode, elCopyResult);

            // Repeated sibling names all resolve to the first template element on that path, so
            // they all get the same attributes.
            for (int i = 0; i < elCopyResult.ChildNodes.Count; i++)
            {
                CopyAttributesFromTemplate(templateDocument, elCopyResult.ChildNodes[i]);
            }
        }

        private static void AddNodesFromTemplate(XmlNode templateNode, XmlDocument elCopyDocument)
        {
            if (templateNode is XmlDocument)
            {
                AddNodesFromTemplate((templateNode as XmlDocument).DocumentElement, elCopyDocument);
                return;
            }

            // The pre-order walk forces a parent before its children. By the time a child is
            // visited, it has usually arrived inside its imported parent, so it is found instead
            // of being added twice.
            ForceNodeFromTemplate(templateNode, elCopyDocument);

            for (int i = 0; i < templateNode.ChildNodes.Count; i++)
            {
                AddNodesFromTemplate(templateNode.ChildNodes[i], elCopyDocument);
            }
        }

        private static void ForceNodeFromTemplate(XmlNode templateNode, XmlDocument elCopyDocument)
        {
            // Only elements are matched by path; text and comments come with their imported element.
            if (!(templateNode is XmlElement))
            {
                return;
            }

            // Get a path to the node.
            List<XmlNode> nodes = new List<XmlNode>();
            for (var node = templateNode; node != null; node = node.ParentNode)
            {
                if (node is XmlDocument)
                {
                    break;
                }

                nodes.Add(node);
            }

            string xpath = "";
            XmlNode currentNode = null;
            XmlNode parentNode = elCopyDocument;
            // The path is extended one level at a time from the root. Example: the template has
            // root/a/b and the ElCopy holds only root. Visiting a finds /root, misses /root/a, and
            // imports a with b inside it under root. Visiting b later finds every level.
            for (int i = nodes.Count - 1; i >= 0; i--)
            {
                xpath += string.Format("/*[local-name()='{0}']", nodes[i].LocalName);
                currentNode = elCopyDocument.SelectSingleNode(xpath);
                if (currentNode == null)
                {
                    // The node itself is imported deep, not the missing ancestor. The pre-order
                    // walk makes the first miss land at the node's own level.
                    currentNode = elCopyDocument.ImportNode(templateNode, true);
                    parentNode = parentNode.AppendChild(currentNode);
                }
                else
                {
                    parentNode = currentNode;
                }
            }
        }

        private static void CopyAttributes(XmlNode nodeFrom, XmlNode nodeTo)
        {
            // Clearing first means ElCopy attribute values are overwritten, and any attribute the
            // template lacks is dropped.
            nodeTo.Attributes.RemoveAll();
            foreach (XmlAttribute sourceAttribute in nodeFrom.Attributes)
            {
                // Each attribute is recreated in the target's owner document because attribute
                // nodes cannot be appended across documents.
                XmlAttribute targetAttribute = nodeTo.OwnerDocument.CreateAttribute(sourceAttribute.Prefix, sourceAttribute.LocalName, sourceAttribute.NamespaceURI);
                targetAttribute.Value = sourceAttribute.Value;
                nodeTo.Attributes.Append(targetAttribute);
            }
        }

        private static XmlNode GetNodeFromDocument(XmlNode node, XmlDocument document)
        {
            // Get a path to the node.
            List<XmlNode> nodes = new List<XmlNode>();
            for (var node2 = node; node2 != null; node2 = node2.ParentNode)
            {
                if (node2 is XmlDocument)
                {
                    break;
                }

                nodes.Add(node2);
            }

            string xpath = "";

            for (int i = nodes.Count - 1; i >= 0; i--)
            {
                xpath += string.Format("/*[local-name()='{0}']", nodes[i].LocalName);
            }

            return document.SelectSingleNode(xpath);
        }
    }
}
