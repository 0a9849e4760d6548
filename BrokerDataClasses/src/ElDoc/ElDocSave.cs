/*
 * Builds an XML copy of documents by walking the template and copying each element's name into the
 * output. Write resolves the element's Property path from the current object and passes the result
 * to WriteValue. WriteValue emits a leaf text node or recurses into template children, and
 * elements left empty are removed when the template marks them minOccurs="0". fRoot is the start
 * of absolute paths: it is set once per WriteObjectDataToNode call and switched by any Object
 * attribute found on the way. Unresolved paths are recorded in ErrorList and the walk continues.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using Sector.Core;

namespace BrokerDataClasses.ElDoc
{
    /// <summary>
    /// Электронная копия документа по XML-шаблону (XMLTemplate). Каждый элемент шаблона даёт элемент
    /// копии с тем же именем; его атрибут Property — путь к значению: «A.B» от документа,
    /// «.B» от объекта родительского элемента, «.» — сам этот объект; Object — имя типа документа
    /// из переданного списка, от которого идут пути. Список повторяет элемент на каждый свой
    /// элемент; SplitStr="N" режет строку на части по N знаков (в верхнем регистре), каждую в свой
    /// элемент. Пустое значение (и элемент, все части которого пусты) убирает элемент с minOccurs="0".
    /// Путь, которого нет у объекта, — ошибка в ErrorList.
    /// </summary>
    public partial class ElDocSave
    {
        /// <summary>
        /// Template-only attributes; any other attribute on the template root, such as namespace
        /// declarations, is copied to the output root.
        /// </summary>
        private static readonly string[] TemplateAttributes = { "minOccurs", "Object", "Property", "Comment", "TypeComment", "length", "SplitStr" };

        /// <summary>
        /// The documents a template Object attribute may select by type name.
        /// </summary>
        private List<SaveObject> fObjects = new List<SaveObject>();
        private object fRoot;

        /// <summary>
        /// Путь к файлу шаблона.
        /// </summary>
        public string XMLTemplate { get; set; }

        public List<ElDocError> ErrorList { get; } = new List<ElDocError>();

        public int ErrorCount
        {
            get { return ErrorList.Count; }
        }

        /// <summary>
        /// Joins only the messages, one per line.
        /// </summary>
        public string GetErorrList()
        {
            return string.Join(Environment.NewLine, ErrorList.Select(e => e.Message));
        }

        /// <summary>
        /// Пишет копию документов в файл; ложь, если были ошибки.
        /// </summary>
        public bool CreateDocument(List<SaveObject> objects, string fileName, bool zeroDecimal = false, int secretTags = 0, bool option1 = false, bool option2 = false, bool option3 = false)
        {
            XmlDocument document = CreateDocument(objects, zeroDecimal);
            // UTF-8 without a byte-order mark, indented.
            using (XmlWriter writer = XmlWriter.Create(fileName, new XmlWriterSettings { Encoding = new UTF8Encoding(false), Indent = true }))
            {
                document.Save(writer);
            }
            // True only when ErrorList is empty after the write.
            return ErrorCount == 0;
        }

        public XmlDocument CreateDocument(List<SaveObject> objects, bool zeroDecimal)
        {
            XmlDocument template = new XmlDocument();
            // With no resolver, loading the template does not fetch external DTDs or entities.
            template.XmlResolver = null;
            template.Load(XMLTemplate);
            XmlElement templateRoot = template.DocumentElement;
            XmlDocument document = new XmlDocument();
            document.AppendChild(document.CreateXmlDeclaration("1.0", "utf-8", null));
            XmlElement root = document.CreateElement(templateRoot.Prefix, templateRoot.LocalName, templateRoot.NamespaceURI);
            foreach (XmlAttribute attribute in templateRoot.Attributes)
            {
                if (!TemplateAttributes.Contains(attribute.LocalName))
                {
                    root.SetAttribute(attribute.Name, attribute.NamespaceURI, attribute.Value);
                }
            }
            document.AppendChild(root);
            // A null list counts as empty. The first document is the initial root and context, or
            // null when there is none.
            fObjects = objects ?? new List<SaveObject>();
            Progress?.BeginProgressBar("Электронная копия");
            WriteObjectDataToNode(templateRoot, fObjects.FirstOrDefault(), root);
            Progress?.EndProgressBar();
            return document;
        }

        /// <summary>
        /// Заполняет target (элемент копии для элемента шаблона source) значением, найденным по
        /// Property от data.
        /// </summary>
        public void WriteObjectDataToNode(XmlNode source, object data, XmlNode target)
        {
            fRoot = data;
            Write(source, data, target);
        }

        private void Write(XmlNode source, object context, XmlNode target)
        {
            string objectName = Attribute(source, "Object");
            // Selects the first document whose short type name equals the attribute. An unknown
            // name keeps the current context.
            if (!string.IsNullOrEmpty(objectName))
            {
                object found = fObjects.FirstOrDefault(o => o.GetType().Name == objectName);
                if (found != null)
                {
                    // fRoot stays switched after this subtree returns, so later elements with
                    // absolute paths also resolve from the selected document until another Object
                    // attribute changes it.
                    fRoot = found;
                    context = found;
                }
            }
            object value = context;
            string path = Attribute(source, "Property");
            // With no Property the element works on the current context itself. On failure the
            // error is recorded and the already appended element stays in the copy empty.
            if (!string.IsNullOrEmpty(path) && !TryResolve(path, context, out value))
            {
                ErrorList.Add(new ElDocError { Message = $"Не найдено значение «{path}» для элемента {source.LocalName}", Component = source.LocalName });
                return;
            }
            // Example: "ab12cd" with SplitStr="4" becomes "AB12" and "CD", each written as its own
            // element through the list branch below.
            if (int.TryParse(Attribute(source, "SplitStr"), out int split) && split > 0 && value != null)
            {
                string text = Format(value).ToUpper();
                List<string> parts = new List<string>();
                for (int i = 0; i < text.Length; i += split)
                {
                    parts.Add(text.Substring(i, Math.Min(split, text.Length - i)));
                }
                value = parts;
            }
            // Every non-string enumerable repeats the element per item: the first item reuses
            // target, and each later one is a new sibling inserted after the previous, so item
            // order is kept.
            if (value is IEnumerable list && !(value is string))
            {
                object[] items = list.Cast<object>().ToArray();
                if (items.Length == 0)
                {
                    // An empty list writes nothing and drops the element if it is optional.
                    RemoveOptional(source, target);
                    return;
                }
                XmlNode node = target;
                for (int i = 0; i < items.Length; i++)
                {
                    if (i > 0)
                    {
                        XmlNode next = target.OwnerDocument.CreateElement(target.Prefix, target.LocalName, target.NamespaceURI);
                        node.ParentNode.InsertAfter(next, node);
                        node = next;
                    }
                    WriteValue(source, items[i], node);
                }
                return;
            }
            WriteValue(source, value, target);
        }

        private void WriteValue(XmlNode source, object value, XmlNode target)
        {
            XmlElement[] children = source.ChildNodes.OfType<XmlElement>().ToArray();
            if (children.Length == 0)
            {
                string text = Format(value);
                // An empty or null value leaves the element empty unless minOccurs="0" lets it be
                // removed.
                if (string.IsNullOrEmpty(text) || value == null)
                {
                    RemoveOptional(source, target);
                    return;
                }
                target.AppendChild(target.OwnerDocument.CreateTextNode(text));
                return;
            }
            foreach (XmlElement child in children)
            {
                // Each child is appended before it is written so RemoveOptional can detach it from
                // this parent.
                XmlNode element = target.OwnerDocument.CreateElement(child.Prefix, child.LocalName, child.NamespaceURI);
                target.AppendChild(element);
                Write(child, value, element);
            }
            // When every child was removed, the parent is removed too if optional, so emptiness
            // cascades upward one level at a time.
            if (!target.HasChildNodes)
            {
                RemoveOptional(source, target);
            }
        }

        private static void RemoveOptional(XmlNode source, XmlNode target)
        {
            // The root's parent is the XmlDocument, not an element, so the root is never removed.
            if (Attribute(source, "minOccurs") == "0" && target.ParentNode is XmlElement)
            {
                target.ParentNode.RemoveChild(target);
            }
        }

        private bool TryResolve(string path, object context, out object value)
        {
            // A null reached midway counts as found with a null value, so "A.B" with a null A
            // gives an empty, possibly removed element and not an error.
            value = path.StartsWith(".") ? context : fRoot;
            foreach (string name in path.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (value == null)
                {
                    return true;
                }
                PropertyInfo property = value.GetType().GetProperty(name, BindingFlags.Instance | BindingFlags.Public);
                // A public property is looked up first, then a public field of the same name.
                FieldInfo field = property == null ? value.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public) : null;
                if (property == null && field == null)
                {
                    return false;
                }
                value = property != null ? property.GetValue(value, null) : field.GetValue(value);
            }
            return true;
        }

        private static string Format(object value)
        {
            switch (value)
            {
                case null:
                    return null;
                case DateTime date:
                    // An unset DateTime.MinValue counts as empty; dates are written as date only,
                    // e.g. 2020-03-05.
                    return date == DateTime.MinValue ? null : date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                case bool flag:
                    return flag ? "true" : "false";
                // Numbers use the invariant culture, so 12.5m becomes "12.5"; enums also land here
                // and give their names.
                case IFormattable formattable:
                    return formattable.ToString(null, CultureInfo.InvariantCulture);
                default:
                    return value.ToString();
            }
        }

        private static string Attribute(XmlNode node, string name)
        {
            return node.Attributes?[name]?.Value;
        }
    }
}
