using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// XML документа для столбца XmlProperties: элементы документа без корня (XmlSerializer; ссылки на владельца
    /// типа object, сам столбец XmlProperties свойства, которые XmlSerializer не может создать,
    /// и свойства базового класса, скрытые свойством производного, не пишутся; элементы списков - Item), и XML, с которым документ был сохранён последний раз (по событию Saved).
    /// </summary>
    internal static partial class DocumentXml
    {
        private static readonly ConcurrentDictionary<Type, XmlSerializer> Serializers = new ConcurrentDictionary<Type, XmlSerializer>();
        private static readonly ConditionalWeakTable<SaveObject, SavedState> States = new ConditionalWeakTable<SaveObject, SavedState>();

        private class SavedState
        {
            public string Current;
            public string Saved;
        }

        /// <summary>
        /// Строит XML документа; с первого вызова запоминает XML каждого сохранения документа.
        /// </summary>
        public static string Build(SaveObject document)
        {
            SavedState state = States.GetValue(document, d =>
            {
                var created = new SavedState();
                d.Saved += delegate { created.Saved = created.Current; };
                return created;
            });
            XmlSerializer serializer = Serializers.GetOrAdd(document.GetType(), t => new XmlSerializer(t, IgnoreOwnerLinks(t), IncludedTypes(t), new XmlRootAttribute("Root"), null));
            var text = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                serializer.Serialize(writer, document);
            }
            var root = new XmlDocument();
            root.LoadXml(text.ToString());
            state.Current = root.DocumentElement.InnerXml;
            return state.Current;
        }

        /// <summary>
        /// Заполняет документ из элементов без корня (XML, который пишет Build): изменяемые свойства, которые пишет XML.
        /// </summary>
        public static void Load(SaveObject document, string innerXml)
        {
            Type type = document.GetType();
            XmlSerializer serializer = Serializers.GetOrAdd(type, t => new XmlSerializer(t, IgnoreOwnerLinks(t), IncludedTypes(t), new XmlRootAttribute("Root"), null));
            object loaded;
            using (var reader = new System.IO.StringReader("<Root>" + innerXml + "</Root>"))
            {
                IsReading = true;
                try
                {
                    loaded = serializer.Deserialize(reader);
                }
                finally
                {
                    IsReading = false;
                }
            }
            foreach (PropertyInfo property in type.GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                if (property.CanRead && property.CanWrite && property.GetIndexParameters().Length == 0
                    && !property.IsDefined(typeof(XmlIgnoreAttribute), true) && property.PropertyType != typeof(object)
                    && !property.Name.Equals("XmlProperties", StringComparison.OrdinalIgnoreCase))
                {
                    property.SetValue(document, property.GetValue(loaded, null), null);
                }
            }
        }

        /// <summary>
        /// XML, построенный последним, отличается от XML последнего сохранения (или документ ещё не сохранялся).
        /// </summary>
        public static bool IsChanged(SaveObject document)
        {
            return !States.TryGetValue(document, out SavedState state) || !string.Equals(state.Current, state.Saved);
        }

        /// <summary>
        /// Товар (элемент с его ID в Goodys/ListGoodys) в текущем XML документа отличается от того
        /// же товара в XML последнего сохранения; без сохранения - отличается.
        /// </summary>
        public static bool IsGoodyChanged(SaveObject document, GTDGoody goody)
        {
            string current = Build(document);
            if (!States.TryGetValue(document, out SavedState state) || state.Saved == null)
                return true;
            string id = goody.ID.ToString();
            return !string.Equals(FindGoody(current, id), FindGoody(state.Saved, id), StringComparison.Ordinal);
        }

        private static string FindGoody(string innerXml, string id)
        {
            XElement root = XElement.Parse("<Root>" + innerXml + "</Root>");
            XElement goody = root.Elements().Where(e => e.Name.LocalName == "Goodys" || e.Name.LocalName == "ListGoodys")
                .SelectMany(e => e.Elements())
                .FirstOrDefault(e => e.Elements().Any(c => c.Name.LocalName == "ID" && c.Value == id));
            return goody?.ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>
        /// XmlSerializer can write and read back the property: a value with a public setter, or a collection it can fill, of types it can create
        /// (no interfaces, abstract classes or dictionaries, a public constructor without parameters).
        /// </summary>
        private static bool CanWrite(PropertyInfo property)
        {
            if (property.GetIndexParameters().Length > 0)
                return false;
            Type type = property.PropertyType;
            bool collection = type != typeof(string) && typeof(System.Collections.IEnumerable).IsAssignableFrom(type);
            if (!collection && !(property.CanWrite && property.GetSetMethod() != null))
                return false;
            return CanCreate(type);
        }

        private static bool CanCreate(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime)
                || type == typeof(Guid) || type == typeof(TimeSpan) || type == typeof(byte[]))
                return true;
            if (type.IsArray)
                return CanCreate(type.GetElementType());
            if (type.IsInterface || type.IsAbstract || typeof(System.Collections.IDictionary).IsAssignableFrom(type))
                return false;
            if (!type.IsValueType && type.GetConstructor(Type.EmptyTypes) == null)
                return false;
            foreach (Type argument in type.GetGenericArguments())
            {
                if (!CanCreate(argument))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// A list XmlSerializer writes as an element with one child per item (not byte[], not flattened by XmlElement).
        /// </summary>
        private static bool IsItemList(PropertyInfo property)
        {
            Type type = property.PropertyType;
            return type != typeof(string) && type != typeof(byte[]) && typeof(System.Collections.IEnumerable).IsAssignableFrom(type)
                && !property.IsDefined(typeof(XmlIgnoreAttribute), true) && !property.IsDefined(typeof(XmlElementAttribute), true);
        }

        /// <summary>
        /// The list's own XML attributes with its items named Item (Goodys/Item, g44/List/Item), as the readers of the stored XML expect.
        /// </summary>
        private static XmlAttributes ItemList(PropertyInfo property)
        {
            var attributes = new XmlAttributes(property);
            attributes.XmlArrayItems.Clear();
            attributes.XmlArrayItems.Add(new XmlArrayItemAttribute("Item"));
            return attributes;
        }

        private static XmlAttributeOverrides IgnoreOwnerLinks(Type documentType)
        {
            var overrides = new XmlAttributeOverrides();
            var ignored = new HashSet<string>();
            var seen = new HashSet<Type>();
            var lists = new List<PropertyInfo>();
            var queue = new Queue<Type>();
            queue.Enqueue(documentType);
            foreach (Type included in IncludedTypes(documentType))
                queue.Enqueue(included);
            while (queue.Count > 0)
            {
                Type type = queue.Dequeue();
                if (!seen.Add(type) || type.Assembly != documentType.Assembly && type.Assembly != typeof(SaveObject).Assembly)
                    continue;
                foreach (PropertyInfo property in type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                {
                    for (Type baseType = type.BaseType; baseType != null; baseType = baseType.BaseType)
                    {
                        PropertyInfo hidden = baseType.GetProperty(property.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
                        if (hidden != null && hidden.PropertyType != property.PropertyType && ignored.Add(baseType.FullName + "." + property.Name))
                            overrides.Add(baseType, property.Name, new XmlAttributes { XmlIgnore = true });
                    }
                    if (ignored.Contains(type.FullName + "." + property.Name))
                        continue;
                    bool ownerLink = property.PropertyType == typeof(object);
                    bool ownColumn = property.Name.Equals("XmlProperties", StringComparison.OrdinalIgnoreCase);
                    if ((ownerLink || ownColumn || !CanWrite(property)) && !property.IsDefined(typeof(XmlIgnoreAttribute), true)
                        && ignored.Add(type.FullName + "." + property.Name))
                        overrides.Add(type, property.Name, new XmlAttributes { XmlIgnore = true });
                    else if (IsItemList(property))
                        lists.Add(property);
                    queue.Enqueue(property.PropertyType);
                    foreach (Type argument in property.PropertyType.GetGenericArguments())
                        queue.Enqueue(argument);
                }
                if (type.BaseType != null)
                    queue.Enqueue(type.BaseType);
            }
            foreach (PropertyInfo list in lists.Where(p => !ignored.Contains(p.DeclaringType.FullName + "." + p.Name)))
                overrides.Add(list.DeclaringType, list.Name, ItemList(list));
            return overrides;
        }
    }
}
