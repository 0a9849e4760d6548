/*
 * Builds a transposed editing grid for a DTS1. The list holds a fixed set of rows, one per cost
 * field, and through ITypedList it gives a bound grid the columns Group, Field, one
 * GoodyCostPropertyDescriptor per goods item, and then TemplateName. The goods cells take their
 * values from DTS1.Goodys, not from the rows. The column set is rebuilt on each GetItemProperties
 * call from the current goods count, so a grid sees added or removed goods only when it asks for
 * the properties again.
 */
using System.Collections.Generic;
using System.ComponentModel;
using BrokerDataClasses.DTS;

namespace BrokerDataClasses.CostCalculation
{
    /// <summary>
    /// Добавочный лист ДТС-1 для таблицы: строки - графы 11-25 товара (23 строки), столбцы - Group,
    /// Field, по столбцу на каждый товар ДТС (Goody0, Goody1...) и TemplateName.
    /// </summary>
    public class MultiEditorsList3 : BindingList<MultiEditorsRow3>, ITypedList
    {
        /// <summary>
        /// The editor template for editable decimal rows; total rows get an empty template instead.
        /// </summary>
        private const string Decimal = "DecimalEdit";

        private readonly DTS1 fDts;

        /// <summary>
        /// The rows appear in the grid in the order they are added here. Each PropertyName comes
        /// from nameof, so it keeps matching the GoodyCost property that
        /// GoodyCostPropertyDescriptor looks up by name through reflection.
        /// </summary>
        public MultiEditorsList3(DTS1 dts)
        {
            fDts = dts;
            Add(new MultiEditorsRow3("11", "а) цена, фактически уплаченная или подлежащая уплате (в валюте договора)", nameof(GoodyCost.G11a_1), Decimal));
            // The national-currency price is the only row that uses the "DecimalSelectEdit"
            // template.
            Add(new MultiEditorsRow3("", "цена в национальной валюте", nameof(GoodyCost.G11a_2), "DecimalSelectEdit"));
            Add(new MultiEditorsRow3("", "б) косвенные платежи", nameof(GoodyCost.G11b), Decimal));
            // An empty template marks a total row that is shown but not edited; the same applies
            // to G20, G24, G25a and G25b.
            Add(new MultiEditorsRow3("12", "Итого по 11 в национальной валюте", nameof(GoodyCost.G12), ""));
            Add(new MultiEditorsRow3("13", "а) вознаграждение посредникам (агентам) и брокерам", nameof(GoodyCost.G13a), Decimal));
            Add(new MultiEditorsRow3("", "б) тара, упаковка", nameof(GoodyCost.G13b), Decimal));
            Add(new MultiEditorsRow3("14", "а) сырье, материалы, детали", nameof(GoodyCost.G14a), Decimal));
            Add(new MultiEditorsRow3("", "б) инструменты, штампы, формы", nameof(GoodyCost.G14b), Decimal));
            Add(new MultiEditorsRow3("", "в) материалы, израсходованные при производстве", nameof(GoodyCost.G14v), Decimal));
            Add(new MultiEditorsRow3("", "г) проектирование, разработка, дизайн", nameof(GoodyCost.G14g), Decimal));
            Add(new MultiEditorsRow3("15", "Лицензионные и иные подобные платежи", nameof(GoodyCost.G15), Decimal));
            Add(new MultiEditorsRow3("16", "Доход продавца от перепродажи, распоряжения или использования", nameof(GoodyCost.G16), Decimal));
            Add(new MultiEditorsRow3("17", "Транспортировка до места прибытия", nameof(GoodyCost.G17), Decimal));
            // This is the only text row, so its cells are written through the string branch of
            // GoodyCostPropertyDescriptor.SetValue.
            Add(new MultiEditorsRow3("", "Место прибытия", nameof(GoodyCost.MestoPribitia), "StringEdit"));
            Add(new MultiEditorsRow3("18", "Погрузка, разгрузка, перегрузка", nameof(GoodyCost.G18), Decimal));
            Add(new MultiEditorsRow3("19", "Страхование", nameof(GoodyCost.G19), Decimal));
            Add(new MultiEditorsRow3("20", "Итого дополнительные начисления (13-19)", nameof(GoodyCost.G20), ""));
            Add(new MultiEditorsRow3("21", "Строительство, сборка, монтаж после прибытия", nameof(GoodyCost.G21), Decimal));
            Add(new MultiEditorsRow3("22", "Перевозка после прибытия", nameof(GoodyCost.G22), Decimal));
            Add(new MultiEditorsRow3("23", "Пошлины, налоги, сборы", nameof(GoodyCost.G23), Decimal));
            Add(new MultiEditorsRow3("24", "Итого вычеты (21-23)", nameof(GoodyCost.G24), ""));
            Add(new MultiEditorsRow3("25", "а) таможенная стоимость в национальной валюте", nameof(GoodyCost.G25a), ""));
            Add(new MultiEditorsRow3("", "б) в долларах США", nameof(GoodyCost.G25b), ""));
        }

        /// <summary>
        /// listAccessors is ignored. With 3 goods the columns are Group, Field, Goody0, Goody1,
        /// Goody2 and TemplateName, six in all; with no goods there are only three.
        /// </summary>
        public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
        {
            PropertyDescriptorCollection rowProperties = TypeDescriptor.GetProperties(typeof(MultiEditorsRow3));
            List<PropertyDescriptor> columns = new List<PropertyDescriptor>
            {
                rowProperties[nameof(MultiEditorsRow3.Group)],
                rowProperties[nameof(MultiEditorsRow3.Field)]
            };
            for (int i = 0; i < fDts.Goodys.Count; i++)
                columns.Add(new GoodyCostPropertyDescriptor(fDts, i));
            // TemplateName always comes after every goods column.
            columns.Add(rowProperties[nameof(MultiEditorsRow3.TemplateName)]);
            return new PropertyDescriptorCollection(columns.ToArray());
        }

        public string GetListName(PropertyDescriptor[] listAccessors)
        {
            // The list name is always empty, whatever accessors are passed.
            return "";
        }
    }
}
