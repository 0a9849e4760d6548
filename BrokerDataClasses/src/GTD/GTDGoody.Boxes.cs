using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml;
using Sector.Core;

namespace BrokerDataClasses
{
    public partial class GTDGoody
    {
        /// <summary>
        /// Графы 31, 36, 40, 44 и 47 и строки графы 40 знают свой товар (MainObject): их редакторы и пересчёты
        /// идут от товара (редактор графы 47 - от товара к его документу).
        /// </summary>
        internal void SetBoxesOwner()
        {
            g31.MainObject = this;
            g31.G31_10.MainObject = g31;
            g36.MainObject = this;
            g40.MainObject = this;
            foreach (DocG40 doc in g40.List)
                doc.MainObject = this;
            g44.MainObject = this;
            g47.MainObject = this;
        }

        /// <summary>
        /// Товар под условием пересмотра (графа 31 открывается с раскрытыми условиями).
        /// </summary>
        public bool IsRevisionCondition { get; set; }

        /// <summary>
        /// Фактурная стоимость товара - сумма стоимостей позиций описания графы 31.
        /// </summary>
        public decimal OriginalInvoiceCost { get; set; }

        /// <summary>
        /// Фон поля фактурной стоимости на странице товара: "LightPink", когда она расходится с суммой
        /// стоимостей позиций описания графы 31 (у позиций есть стоимости), иначе "White".
        /// </summary>
        public string OriginalInvoiceCost_Background
        {
            get
            {
                decimal sum = g31?.GoodsGroupDescription?.List.Sum(s => s.OriginalInvoiceCost) ?? 0m;
                return sum != 0m && sum != OriginalInvoiceCost ? "LightPink" : "White";
            }
        }

        /// <summary>
        /// Ставка НДС товара берётся из графы 40 (ВДТ или процедура с расчётом от графы 40).
        /// </summary>
        public bool ShouldUseG40NdsRate()
        {
            return ShouldUseG40NdsRate(out _);
        }

        /// <summary>
        /// Выбирает ставку НДС товара (SelectedNDS) по ставкам НДС; с recalc или при смене ставки запрашивается пересчёт графы 47.
        /// </summary>
        public void GetNDSRates(bool recalc = false, bool pCheckChooseRate = false)
        {
            decimal previous = SelectedNDS;
            SelectedNDS = ChooseNDS(pCheckChooseRate);
            if (recalc || SelectedNDS != previous)
            {
                RequestG47Recalc(true);
            }
        }

        /// <summary>
        /// Запрос пересчёта графы 47 товара.
        /// </summary>
        public void RequestG47Recalc(bool force = false)
        {
            CalcG47Lines(force);
        }
    
        /// <summary>
        /// Заполняет товар из элементов XML товара ДТ (элемент Item файла): элемент - свойство того же имени;
        /// графы заполняются из своих элементов, списки - из вложенных элементов (по записи на элемент).
        /// </summary>
        public void Desialize(XmlNodeList nodes)
        {
            ReadXml(this, nodes);
        }

        private static void ReadXml(object target, XmlNodeList nodes)
        {
            foreach (XmlNode node in nodes.OfType<XmlElement>())
            {
                PropertyInfo property = target.GetType().GetProperty(node.Name, BindingFlags.Public | BindingFlags.Instance);
                if (property == null || property.GetIndexParameters().Length != 0)
                {
                    continue;
                }
                Type type = property.PropertyType;
                object value = property.GetValue(target, null);
                if (value is IList list && type.IsGenericType)
                {
                    Type itemType = type.GetGenericArguments()[0];
                    list.Clear();
                    foreach (XmlNode itemNode in node.ChildNodes.OfType<XmlElement>())
                    {
                        object item = CreateItem(itemType, target as SaveObject);
                        if (item == null)
                        {
                            continue;
                        }
                        if (IsSimple(itemType))
                        {
                            item = ParseValue(itemNode.InnerText, itemType);
                        }
                        else
                        {
                            ReadXml(item, itemNode.ChildNodes);
                        }
                        list.Add(item);
                    }
                }
                else if (IsSimple(type))
                {
                    if (property.CanWrite)
                    {
                        property.SetValue(target, ParseValue(node.InnerText, type), null);
                    }
                }
                else if (value != null)
                {
                    ReadXml(value, node.ChildNodes);
                }
            }
        }

        private static bool IsSimple(Type type)
        {
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            return target.IsPrimitive || target.IsEnum || target == typeof(string) || target == typeof(decimal) || target == typeof(DateTime) || target == typeof(Guid);
        }

        private static object CreateItem(Type type, SaveObject owner)
        {
            if (IsSimple(type))
            {
                return type.IsValueType ? Activator.CreateInstance(type) : string.Empty;
            }
            ConstructorInfo withOwner = type.GetConstructors().FirstOrDefault(c => c.GetParameters().Length == 1 && c.GetParameters()[0].ParameterType.IsAssignableFrom(typeof(GTDGoody)));
            if (withOwner != null)
            {
                return withOwner.Invoke(new object[] { owner });
            }
            return type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(type) : null;
        }

        private static object ParseValue(string text, Type type)
        {
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            if (string.IsNullOrEmpty(text))
            {
                return target == typeof(string) ? text : (type.IsValueType && target == type ? Activator.CreateInstance(type) : null);
            }
            if (target == typeof(string))
            {
                return text;
            }
            if (target.IsEnum)
            {
                return Enum.Parse(target, text, true);
            }
            if (target == typeof(Guid))
            {
                return new Guid(text);
            }
            if (target == typeof(DateTime))
            {
                return DateTime.Parse(text, CultureInfo.InvariantCulture);
            }
            if (target == typeof(bool))
            {
                return text == "1" || string.Equals(text, "true", StringComparison.OrdinalIgnoreCase);
            }
            return Convert.ChangeType(text.Replace(",", "."), target, CultureInfo.InvariantCulture);
        }
    }
}
