using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// XML документа для столбца XmlProperties: элементы документа без корня (XmlSerializer; ссылки на владельца
    /// типа object и сам столбец XmlProperties не пишутся), и XML, с которым документ был сохранён последний раз (по событию Saved).
    /// </summary>
    internal static class DocumentXml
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
            XmlSerializer serializer = Serializers.GetOrAdd(document.GetType(), t => new XmlSerializer(t, IgnoreOwnerLinks(t), new Type[0], new XmlRootAttribute("Root"), null));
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
            XmlSerializer serializer = Serializers.GetOrAdd(type, t => new XmlSerializer(t, IgnoreOwnerLinks(t), new Type[0], new XmlRootAttribute("Root"), null));
            object loaded;
            using (var reader = new System.IO.StringReader("<Root>" + innerXml + "</Root>"))
            {
                loaded = serializer.Deserialize(reader);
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

        private static XmlAttributeOverrides IgnoreOwnerLinks(Type documentType)
        {
            var overrides = new XmlAttributeOverrides();
            var seen = new HashSet<Type>();
            var queue = new Queue<Type>();
            queue.Enqueue(documentType);
            while (queue.Count > 0)
            {
                Type type = queue.Dequeue();
                if (!seen.Add(type) || type.Assembly != documentType.Assembly && type.Assembly != typeof(SaveObject).Assembly)
                    continue;
                foreach (PropertyInfo property in type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                {
                    bool ownerLink = property.PropertyType == typeof(object);
                    bool ownColumn = property.Name.Equals("XmlProperties", StringComparison.OrdinalIgnoreCase);
                    if ((ownerLink || ownColumn) && !property.IsDefined(typeof(XmlIgnoreAttribute), true))
                        overrides.Add(type, property.Name, new XmlAttributes { XmlIgnore = true });
                    queue.Enqueue(property.PropertyType);
                    foreach (Type argument in property.PropertyType.GetGenericArguments())
                        queue.Enqueue(argument);
                }
                if (type.BaseType != null)
                    queue.Enqueue(type.BaseType);
            }
            return overrides;
        }
    }
}
