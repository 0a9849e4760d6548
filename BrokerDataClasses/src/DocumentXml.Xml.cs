/*
 * For a document type, finds the public classes of its own namespace that derive from types its
 * serialized properties can hold, so that XmlSerializer can be given them as extra types. The
 * result is cached per document type and feeds both the serializer constructor and
 * IgnoreOwnerLinks in DocumentXml.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using Sector.Core;

namespace BrokerDataClasses
{
    internal static partial class DocumentXml
    {
        private static readonly ConcurrentDictionary<Type, Type[]> Included = new ConcurrentDictionary<Type, Type[]>();

        /// <summary>
        /// Types of the document's own namespace derived from the types its written properties hold (a correction's goods,
        /// box 47 and box B lines in lists typed with the declaration's classes): XmlSerializer writes them with xsi:type.
        /// </summary>
        private static Type[] IncludedTypes(Type documentType)
        {
            // Concurrent first calls for one type may each compute the list, but only one result
            // is kept and returned afterwards.
            return Included.GetOrAdd(documentType, FindIncludedTypes);
        }

        private static Type[] FindIncludedTypes(Type documentType)
        {
            // Candidates are the public, creatable, non-open-generic classes in the document's
            // namespace, other than the document type itself.
            Type[] candidates = LoadableTypes(documentType.Assembly)
                .Where(t => t.IsPublic && t.IsClass && !t.IsGenericTypeDefinition && t != documentType && t.Namespace == documentType.Namespace && CanCreate(t))
                .ToArray();
            var included = new List<Type>();
            var seen = new HashSet<Type>();
            var queue = new Queue<Type>();
            queue.Enqueue(documentType);
            while (queue.Count > 0)
            {
                Type type = queue.Dequeue();
                // Each type is walked once. Types outside the document's assembly and the
                // SaveObject assembly are skipped, but their generic arguments were already
                // queued, so a List<T> property still leads to T.
                if (!seen.Add(type) || type.Assembly != documentType.Assembly && type.Assembly != typeof(SaveObject).Assembly)
                    continue;
                foreach (PropertyInfo property in type.GetProperties(BindingFlags.Instance | BindingFlags.Public))
                {
                    if (property.IsDefined(typeof(XmlIgnoreAttribute), true) || property.PropertyType == typeof(object) || !CanWrite(property))
                        continue;
                    queue.Enqueue(property.PropertyType);
                    foreach (Type argument in property.PropertyType.GetGenericArguments())
                        queue.Enqueue(argument);
                }
                // Every subclass of the visited type, direct or indirect, is added once and
                // queued, so its own written properties are walked as well.
                foreach (Type candidate in candidates.Where(c => c.IsSubclassOf(type) && !included.Contains(c)))
                {
                    included.Add(candidate);
                    queue.Enqueue(candidate);
                }
            }
            return included.ToArray();
        }

        private static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                // When some types fail to load, the exception still carries the loaded ones, with
                // null in place of each failure.
                return e.Types.Where(t => t != null);
            }
        }
    }
}
