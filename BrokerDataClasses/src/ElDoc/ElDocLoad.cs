/*
 * Fills an object graph from an XML copy by walking the template and the copy side by side. Load
 * fixes the document as the root for absolute paths, then ReadChildren pairs each template element
 * with the copy elements of the same local name. Read turns the template's Property path into a
 * target member and picks one of four cases: a concatenated split string, a list rebuilt from
 * every matching element, a nested object read recursively, or a parsed scalar. Parse and lookup
 * problems are collected in Errors and do not stop the read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml;
using Sector.Core;

namespace BrokerDataClasses.ElDoc
{
    /// <summary>
    /// Чтение электронной копии документа по её XML-шаблону (XMLTemplate) - обратное ElDocSave:
    /// элемент копии ищется по имени элемента шаблона, его значение пишется по пути Property
    /// («A.B» от документа, «.B» от объекта родительского элемента, «.» - сам этот объект). Путь
    /// к списку даёт запись списка на каждый повторённый элемент копии; SplitStr собирает строку
    /// из всех её частей. Вычисляемые свойства (без set) пропускаются; путь, которого нет у
    /// объекта, и значение, которое не читается, - ошибки в Errors.
    /// </summary>
    public class ElDocLoad
    {
        /// <summary>
        /// Set by Load and used as the start of any path that does not begin with a dot.
        /// </summary>
        private object fRoot;

        /// <summary>
        /// Путь к файлу шаблона.
        /// </summary>
        public string XMLTemplate { get; set; }

        public List<ImportError> Errors { get; } = new List<ImportError>();

        /// <summary>
        /// Корневой элемент шаблона (его имя - имя корня копии этого вида).
        /// </summary>
        public XmlElement LoadTemplate()
        {
            // With no resolver, the template load does not fetch external DTDs or entities.
            XmlDocument template = new XmlDocument { XmlResolver = null };
            template.Load(XMLTemplate);
            return template.DocumentElement;
        }

        /// <summary>
        /// Заполняет документ из элемента копии copyRoot (корня копии).
        /// </summary>
        public void Load(XmlElement copyRoot, SaveObject document)
        {
            fRoot = document;
            ReadChildren(LoadTemplate(), document, copyRoot);
        }

        private void ReadChildren(XmlElement source, object context, XmlElement target)
        {
            foreach (XmlElement child in source.ChildNodes.OfType<XmlElement>())
            {
                // Matching uses only the local name, so namespaces are ignored. Copy elements with
                // no template counterpart are skipped, and template elements absent from the copy
                // leave their members untouched.
                List<XmlElement> nodes = target.ChildNodes.OfType<XmlElement>().Where(e => e.LocalName == child.LocalName).ToList();
                if (nodes.Count > 0)
                    Read(child, context, nodes);
            }
        }

        private void Read(XmlElement source, object context, List<XmlElement> nodes)
        {
            string path = Attribute(source, "Property");
            // An element with no path, or with ".", only groups children, so each matched copy
            // element is read with the unchanged context.
            if (string.IsNullOrEmpty(path) || path == ".")
            {
                foreach (XmlElement node in nodes)
                    ReadChildren(source, context, node);
                return;
            }
            // Example: ".B" starts from the parent element's object and gives names ["B"]; "A.B"
            // starts from the document, steps into A, and B is the member written.
            object owner = path.StartsWith(".") ? context : fRoot;
            string[] names = path.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
            // Walks every name but the last. A null intermediate value ends the walk, and the
            // check below then returns without recording an error.
            for (int i = 0; i < names.Length - 1 && owner != null; i++)
            {
                if (!TryGetMember(owner, names[i], out MemberInfo member))
                {
                    AddError(source, "Не найдено значение «" + path + "»");
                    return;
                }
                owner = GetValue(member, owner);
            }
            if (owner == null)
                return;
            if (!TryGetMember(owner, names[names.Length - 1], out MemberInfo property))
            {
                AddError(source, "Не найдено значение «" + path + "»");
                return;
            }
            Type type = MemberType(property);
            bool hasChildren = source.ChildNodes.OfType<XmlElement>().Any();
            // SplitStr only needs to be a positive number here, and the target must be a string;
            // parts "AB" and "CD" are joined back to "ABCD" without trimming.
            if (int.TryParse(Attribute(source, "SplitStr"), out int split) && split > 0 && type == typeof(string))
            {
                SetValue(source, owner, property, string.Concat(nodes.Select(n => n.InnerText)));
                return;
            }
            if (type != typeof(string) && typeof(IList).IsAssignableFrom(type))
            {
                IList list = GetValue(property, owner) as IList;
                // Finds T from IList<T> on the type or its interfaces, e.g. List<Goods> gives
                // Goods; a non-generic IList falls back to object.
                Type itemType = type.GetInterfaces().Concat(new[] { type }).FirstOrDefault(t => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(IList<>))?.GetGenericArguments()[0] ?? typeof(object);
                if (list == null)
                    return;
                // The existing entries are replaced, so after reading the list holds exactly what
                // the copy contains.
                list.Clear();
                foreach (XmlElement node in nodes)
                {
                    // A template element with children makes a record per copy element and reads
                    // its children into it. Otherwise each element's text is parsed as an item,
                    // and a failed parse (already logged) or an empty non-string text gives null
                    // and is skipped.
                    object item = hasChildren ? CreateItem(itemType, owner) : ParseValue(source, node.InnerText, itemType);
                    if (item == null)
                        continue;
                    list.Add(item);
                    if (hasChildren)
                        ReadChildren(source, item, node);
                }
                return;
            }
            if (hasChildren)
            {
                // An existing nested object is reused; one is created only when the member is null
                // and writable. Only the first matching copy element is read.
                object value = GetValue(property, owner);
                if (value == null && CanWrite(property))
                {
                    value = CreateItem(type, owner);
                    SetMember(property, owner, value);
                }
                if (value != null)
                    ReadChildren(source, value, nodes[0]);
                return;
            }
            // A scalar takes the first matching element's text; any repeats are ignored.
            SetValue(source, owner, property, nodes[0].InnerText);
        }

        private void SetValue(XmlElement source, object owner, MemberInfo member, string text)
        {
            if (!CanWrite(member))
                return;
            object value = ParseValue(source, text, MemberType(member));
            // A null for a non-nullable value type is not written, so the member keeps its value;
            // a reference type or Nullable receives the null.
            if (value != null || !MemberType(member).IsValueType)
                SetMember(member, owner, value);
        }

        private object ParseValue(XmlElement source, string text, Type type)
        {
            // Nullable<T> is parsed as T, and the result is boxed to fit either.
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            text = text?.Trim();
            try
            {
                // Empty text returns an empty string for string targets and null for every other
                // type, without logging an error.
                if (string.IsNullOrEmpty(text))
                    return target == typeof(string) ? text : null;
                if (target == typeof(string))
                    return text;
                if (target == typeof(DateTime))
                    return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces);
                // Only "1" or "true" (any case) give true; any other text gives false rather than
                // an error.
                if (target == typeof(bool))
                    return text == "1" || string.Equals(text, "true", StringComparison.OrdinalIgnoreCase);
                if (target == typeof(Guid))
                    return new Guid(text);
                if (target.IsEnum)
                    return Enum.Parse(target, text, true);
                // Commas become dots before the invariant conversion, so "12,5" reads as 12.5.
                // Text with both separators, such as "1.234,5", fails and is logged.
                return Convert.ChangeType(text.Replace(",", "."), target, CultureInfo.InvariantCulture);
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException || ex is ArgumentException)
            {
                AddError(source, "Значение «" + text + "» не читается как " + target.Name);
                return null;
            }
        }

        /// <summary>
        /// Запись списка: конструктор с владельцем (объект, чей это список), иначе без параметров.
        /// </summary>
        private static object CreateItem(Type type, object owner)
        {
            // Prefers a one-parameter constructor that accepts the owner, so a record can be tied
            // to the object holding its list.
            ConstructorInfo withOwner = type.GetConstructors().FirstOrDefault(c => c.GetParameters().Length == 1
                && owner != null && c.GetParameters()[0].ParameterType.IsInstanceOfType(owner));
            if (withOwner != null)
                return withOwner.Invoke(new[] { owner });
            // With neither constructor the record cannot be made, and null is returned.
            if (type.GetConstructor(Type.EmptyTypes) == null)
                return null;
            object item = Activator.CreateInstance(type);
            // Records made without arguments get MainObject set when both the record and the owner
            // are SaveObjects.
            if (item is SaveObject saveObject && owner is SaveObject ownerObject)
                saveObject.MainObject = ownerObject;
            return item;
        }

        /// <summary>
        /// Свойство (самого типа раньше унаследованного с тем же именем), иначе поле - как их находит ElDocSave.
        /// </summary>
        private static bool TryGetMember(object owner, string name, out MemberInfo member)
        {
            // A property declared on the owner's own type sorts before an inherited one of the
            // same name, so a hiding property wins. Indexers are excluded, and a public field is
            // the fallback.
            member = (MemberInfo)owner.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public)
                .Where(p => p.Name == name && p.GetIndexParameters().Length == 0)
                .OrderBy(p => p.DeclaringType == owner.GetType() ? 0 : 1)
                .FirstOrDefault() ?? owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public);
            return member != null;
        }

        private static Type MemberType(MemberInfo member)
        {
            return member is PropertyInfo property ? property.PropertyType : ((FieldInfo)member).FieldType;
        }

        private static object GetValue(MemberInfo member, object owner)
        {
            return member is PropertyInfo property ? property.GetValue(owner, null) : ((FieldInfo)member).GetValue(owner);
        }

        private static bool CanWrite(MemberInfo member)
        {
            // A property needs a public setter; a field only has to be non-readonly.
            return member is PropertyInfo property ? property.CanWrite && property.GetSetMethod() != null : !((FieldInfo)member).IsInitOnly;
        }

        private static void SetMember(MemberInfo member, object owner, object value)
        {
            if (member is PropertyInfo property)
                property.SetValue(owner, value, null);
            else
                ((FieldInfo)member).SetValue(owner, value);
        }

        private void AddError(XmlElement source, string details)
        {
            // The template element's local name becomes the error title, so the error points at
            // the template node, not at a copy element.
            Errors.Add(new ImportError { Title = source.LocalName, Details = details });
        }

        private static string Attribute(XmlNode node, string name)
        {
            return node.Attributes?[name]?.Value;
        }
    }
}
