using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using Sector.Core;

namespace BrokerDataClasses
{
    public partial class GTDGoody
    {
        /// <summary>
        /// Ценовая информация товара (условные цены и строки цен); страницы товара заполняют её
        /// PriceInformation.Select(g34.Code, g33) при показе товара.
        /// </summary>
        public PriceInformaion PriceInformation { get; } = new PriceInformaion();

        /// <summary>
        /// Все свойства товара изменились (после пересчёта графы 47): привязки перечитывают их.
        /// </summary>
        public void SetAllChanged()
        {
            DoPropertyChanged(string.Empty);
        }

        /// <summary>
        /// Графа 33, подраздел 1, часть 2: признак принадлежности товара к страте.
        /// </summary>
        public string g33_1_2 { get; set; }

        /// <summary>
        /// Графа 33, подраздел 1, часть 3: дополнительный признак товара.
        /// </summary>
        public string g33_1_3 { get; set; }

        /// <summary>
        /// Графа 34, часть b: второй код страны происхождения.
        /// </summary>
        public CodeInfo g34b { get; set; } = new CodeInfo();

        /// <summary>
        /// Графа 33.3 (решение 2): код GTIN маркировки товара.
        /// </summary>
        public string G33_3MarkingGtin { get; set; }

        /// <summary>
        /// Графа 33.3 (решение 2): коды NTIN маркировки, по одному в строке.
        /// </summary>
        public string G33_3MarkingNtins { get; set; }

        /// <summary>
        /// Пересчёты при смене кода ТН ВЭД и доп. кода не выполняются (идёт копирование).
        /// </summary>
        public bool DontRecalc { get; set; }

        /// <summary>
        /// Все меры нетарифного регулирования товара (признаки ограничения и выбранные меры) через ";".
        /// </summary>
        public string RestrictionSign_sum
        {
            get
            {
                return string.Join(";", new[] { RestrictionSign, RestrictionSign_lorlavio }.Where(s => !string.IsNullOrEmpty(s)));
            }
        }

        /// <summary>
        /// Копирует все свойства товара source (графы - копиями, владелец графы - этот товар);
        /// так строятся итоговый товар списка и товары документов, созданных по ДТ.
        /// </summary>
        public override void Assign(object source)
        {
            GTDGoody goody = source as GTDGoody;
            if (goody == null)
            {
                base.Assign(source);
                return;
            }
            foreach (PropertyInfo property in typeof(GTDGoody).GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!IsCopied(property))
                    continue;
                property.SetValue(this, CopyValue(property.GetValue(goody, null), this, 0), null);
            }
            SetBoxesOwner();
        }

        private static bool IsCopied(PropertyInfo property)
        {
            return property.CanRead && property.CanWrite && property.GetSetMethod() != null
                && property.GetIndexParameters().Length == 0 && property.Name != nameof(MainObject);
        }

        /// <summary>
        /// Копия значения: строки и значения - как есть, списки - новым списком копий, объекты -
        /// новым объектом того же типа с копиями свойств (SaveObject получает владельца owner и
        /// сам становится владельцем своих частей).
        /// Объект, который нельзя создать ни без параметров, ни по владельцу, остаётся общим.
        /// </summary>
        private static object CopyValue(object value, SaveObject owner, int depth)
        {
            if (value == null || value is string || value.GetType().IsValueType || depth > 10)
                return value;
            Type type = value.GetType();
            object copy;
            if (typeof(Delegate).IsAssignableFrom(type))
                return value;
            if (type.GetConstructor(Type.EmptyTypes) != null)
                copy = Activator.CreateInstance(type);
            else if (type.GetConstructor(new[] { typeof(SaveObject) }) != null)
                copy = Activator.CreateInstance(type, owner);
            else
                return value;
            if (value is IList list && copy is IList copyList)
            {
                copyList.Clear();
                foreach (object item in list)
                    copyList.Add(CopyValue(item, owner, depth + 1));
                return copy;
            }
            SaveObject box = copy as SaveObject;
            foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!IsCopied(property))
                    continue;
                property.SetValue(copy, CopyValue(property.GetValue(value, null), box ?? owner, depth + 1), null);
            }
            if (box != null)
                box.MainObject = owner;
            return copy;
        }
    }
}
