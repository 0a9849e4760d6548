/*
 * Reads an XML electronic copy back into the document, and reads goods from a specification file
 * into one shipment. Both walk the same template that describes the copy. ImportElCopy and
 * ImportVED load the template and the input with LoadElDocXml and hand both to ReadElDocNode.
 * ReadElDocNode recurses through the template, resolves each Property path with FindElDocMember,
 * then fills lists, descends into child objects or sets scalars through ConvertElDocText. Values
 * go straight into the live document, so anything read before a failing element stays set. Both
 * imports end with LinkShipments, which reattaches every shipment and goods item to this document
 * and raises ResetBindingMDP.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml;
using Sector.Core;

namespace BrokerDataClasses.MDP
{
    /// <summary>
    /// Загрузка книжки МДП из электронной копии и товаров партии из спецификации. Обе читаются по
    /// тому же XML-шаблону (GetPathMDP), по которому ElDocSave пишет копию: элемент шаблона с
    /// атрибутом Property называет значение («A.B» от документа, «.B» от объекта родительского
    /// элемента); элемент списка повторяется в копии на каждый его элемент; SplitStr — части одной
    /// строки в нескольких одноимённых элементах.
    /// </summary>
    public partial class MDP
    {
        /// <summary>
        /// Заполняет документ из файла электронной копии (корень CUTIR_Carnet): каждое значение,
        /// которое шаблон отображает в копию, читается обратно; списки (партии, товары, документы)
        /// заменяются прочитанными.
        /// </summary>
        public void ImportElCopy(string fileName)
        {
            XmlElement template = LoadElDocXml(AppData.Properties.TransitionPeriodProperty.GetPathMDP());
            XmlElement copy = LoadElDocXml(fileName);
            // Only the root local names are compared, so any file whose root has the template
            // root's name is accepted, whatever its content.
            if (copy.LocalName != template.LocalName)
            {
                throw new Exception("Выбранный файл не является файлом электронной копии книжки МДП!");
            }
            ReadElDocNode(template, this, copy);
            // Shipments and goods created during the read get this document as MainObject here,
            // including ones made without an owner.
            LinkShipments();
        }

        /// <summary>
        /// Заменяет товары партии товарами спецификации: её товар — элемент с тем же именем и
        /// полями, что товар партии в электронной копии (элемент шаблона со списком «.Goods»),
        /// на любом уровне файла.
        /// </summary>
        public void ImportVED(string fileName, ShipmentInfo shipment)
        {
            // The whole template is searched, not only the root's children. The first element
            // whose Property ends in ".Goods" and that has child elements is taken; a childless
            // one would describe a list of plain values.
            XmlElement goodsTemplate = LoadElDocXml(AppData.Properties.TransitionPeriodProperty.GetPathMDP())
                .SelectNodes("//*[@Property]").OfType<XmlElement>()
                .FirstOrDefault(e => e.GetAttribute("Property").EndsWith(".Goods") && e.ChildNodes.OfType<XmlElement>().Any());
            if (goodsTemplate == null)
            {
                throw new Exception("В шаблоне электронной копии книжки МДП не описаны товары партии.");
            }
            // descendant-or-self includes the root, so a file that is a single goods element also
            // yields one item, and nesting depth does not matter.
            XmlElement[] items = LoadElDocXml(fileName).SelectNodes("descendant-or-self::*").OfType<XmlElement>()
                .Where(e => e.LocalName == goodsTemplate.LocalName).ToArray();
            if (items.Length == 0)
            {
                throw new Exception("В файле спецификации не найдено ни одного товара.");
            }
            // The goods are cleared only after at least one item was found, so a specification
            // without goods leaves the shipment unchanged.
            shipment.Goods.Clear();
            foreach (XmlElement item in items)
            {
                MDPGoods goods = new MDPGoods(this);
                ReadElDocNode(goodsTemplate, goods, item);
                shipment.Goods.Add(goods);
            }
            LinkShipments();
        }

        private static XmlElement LoadElDocXml(string fileName)
        {
            XmlDocument document = new XmlDocument();
            // A null resolver keeps the loader from fetching external DTDs or entities the file
            // refers to.
            document.XmlResolver = null;
            document.Load(fileName);
            return document.DocumentElement;
        }

        /// <summary>
        /// Читает в context дочерние элементы target, описанные дочерними элементами шаблона source.
        /// </summary>
        private void ReadElDocNode(XmlElement source, object context, XmlElement target)
        {
            // The template drives the walk: input elements without a template counterpart are
            // ignored, and template elements absent from the input leave the current value as it
            // was.
            foreach (XmlElement child in source.ChildNodes.OfType<XmlElement>())
            {
                XmlElement[] matches = target.ChildNodes.OfType<XmlElement>().Where(e => e.LocalName == child.LocalName).ToArray();
                if (matches.Length == 0)
                {
                    continue;
                }
                string path = child.GetAttribute("Property");
                bool hasChildren = child.ChildNodes.OfType<XmlElement>().Any();
                // An element without Property, or with ".", is only a grouping level. Its children
                // are read from the first matching input element against the same context object;
                // a childless one is ignored.
                if (string.IsNullOrEmpty(path) || path == ".")
                {
                    if (hasChildren)
                    {
                        ReadElDocNode(child, context, matches[0]);
                    }
                    continue;
                }
                object owner;
                MemberInfo member;
                if (!FindElDocMember(path, context, out owner, out member))
                {
                    continue;
                }
                Type type = member is PropertyInfo property ? property.PropertyType : ((FieldInfo)member).FieldType;
                object value = GetElDocValue(owner, member);
                // Lists are filled in place through the getter's value, so a getter-only list
                // property works. The item type is the first generic argument of the declared
                // member type.
                if (value is IList list && !(value is string) && type.IsGenericType)
                {
                    Type itemType = type.GetGenericArguments()[0];
                    // The list is replaced, not merged: every same-named input element becomes one
                    // item, in document order.
                    list.Clear();
                    foreach (XmlElement match in matches)
                    {
                        if (hasChildren)
                        {
                            object item = Activator.CreateInstance(itemType);
                            if (item is SaveObject saveObject)
                            {
                                // A new item belongs to the object that owns the list when that is
                                // a SaveObject, otherwise to this document.
                                saveObject.MainObject = owner as SaveObject ?? this;
                            }
                            ReadElDocNode(child, item, match);
                            list.Add(item);
                        }
                        else
                        {
                            list.Add(ConvertElDocText(match.InnerText, itemType, child.LocalName));
                        }
                    }
                    continue;
                }
                if (hasChildren)
                {
                    // A missing nested object is created only when the member is settable and its
                    // type has a parameterless constructor; otherwise the element is skipped. Only
                    // the first matching input element is read.
                    if (value == null && CanSetElDocValue(member) && type.GetConstructor(Type.EmptyTypes) != null)
                    {
                        value = Activator.CreateInstance(type);
                        SetElDocValue(owner, member, value);
                    }
                    if (value != null)
                    {
                        ReadElDocNode(child, value, matches[0]);
                    }
                    continue;
                }
                if (!CanSetElDocValue(member) || !IsElDocScalar(type))
                {
                    continue;
                }
                // With SplitStr, one value is spread over several same-named elements, and their
                // texts are joined without a separator: "ab" and "cd" give "abcd". Otherwise only
                // the first element counts.
                string text = child.HasAttribute("SplitStr") ? string.Concat(matches.Select(m => m.InnerText)) : matches[0].InnerText;
                SetElDocValue(owner, member, ConvertElDocText(text, type, child.LocalName));
            }
        }

        /// <summary>
        /// Объект, которому принадлежит последнее имя пути, и само это свойство (поле).
        /// </summary>
        private bool FindElDocMember(string path, object context, out object owner, out MemberInfo member)
        {
            // A leading "." starts at the context object, anything else at the document. Empty
            // names are dropped, so ".B" gives ["B"] and "A.B" gives ["A","B"].
            owner = path.StartsWith(".") ? context : this;
            member = null;
            string[] names = path.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < names.Length; i++)
            {
                if (owner == null)
                {
                    return false;
                }
                member = (MemberInfo)owner.GetType().GetProperty(names[i], BindingFlags.Instance | BindingFlags.Public)
                    ?? owner.GetType().GetField(names[i], BindingFlags.Instance | BindingFlags.Public);
                if (member == null)
                {
                    return false;
                }
                // Every name but the last moves owner one level down, so for "A.B" owner ends as
                // the value of A and member is B.
                if (i < names.Length - 1)
                {
                    owner = GetElDocValue(owner, member);
                }
            }
            return member != null;
        }

        private static object GetElDocValue(object owner, MemberInfo member)
        {
            return member is PropertyInfo property ? property.GetValue(owner, null) : ((FieldInfo)member).GetValue(owner);
        }

        private static bool CanSetElDocValue(MemberInfo member)
        {
            return member is FieldInfo || ((PropertyInfo)member).GetSetMethod() != null;
        }

        private static void SetElDocValue(object owner, MemberInfo member, object value)
        {
            if (member is PropertyInfo property)
            {
                property.SetValue(owner, value, null);
            }
            else
            {
                ((FieldInfo)member).SetValue(owner, value);
            }
        }

        /// <summary>
        /// Значение, которое пишется в копию текстом и читается из неё обратно.
        /// </summary>
        private static bool IsElDocScalar(Type type)
        {
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            // Nullable wrappers are unwrapped first, so int? counts as scalar just as int does.
            return target.IsPrimitive || target.IsEnum || target == typeof(string) || target == typeof(decimal) || target == typeof(DateTime) || target == typeof(Guid);
        }

        /// <summary>
        /// Текст элемента копии в значение свойства: числа и даты — как их пишет ElDocSave
        /// (инвариантная культура, даты yyyy-MM-dd).
        /// </summary>
        private static object ConvertElDocText(string text, Type type, string elementName)
        {
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            if (target == typeof(string))
            {
                return text;
            }
            // Blank text gives the default for a non-nullable value type and null otherwise: a
            // blank int becomes 0, while a blank int? stays null.
            if (string.IsNullOrWhiteSpace(text))
            {
                return target == type && target.IsValueType ? Activator.CreateInstance(target) : null;
            }
            text = text.Trim();
            try
            {
                if (target.IsEnum)
                {
                    return Enum.Parse(target, text, true);
                }
                if (target == typeof(bool))
                {
                    // Only "1" or "true" in any letter case give true; any other text, such as "0"
                    // or "yes", gives false without an error.
                    return text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase);
                }
                if (target == typeof(DateTime))
                {
                    return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces);
                }
                if (target == typeof(Guid))
                {
                    return new Guid(text);
                }
                // Numbers and other remaining types parse in the invariant culture with a point as
                // decimal separator: "12.5" to decimal gives 12.5, while "300" to byte overflows.
                return Convert.ChangeType(text, target, CultureInfo.InvariantCulture);
            }
            catch (Exception ex) when (ex is FormatException || ex is OverflowException || ex is ArgumentException || ex is InvalidCastException)
            {
                // Errors of the listed kinds are rethrown with the trimmed text and element name,
                // keeping the original as the inner exception. Other exception types pass through
                // unchanged.
                throw new Exception(string.Format("Неверное значение «{0}» в элементе {1} электронной копии.", text, elementName), ex);
            }
        }
    }
}
