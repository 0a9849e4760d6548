/*
 * Shows one goods item of a DTS1 form as a column in a grid that has one row per field. Each
 * MultiEditorsRow3 row names a GoodyCost property, and this descriptor reads or writes that
 * property on the goods item at its fixed index. If the row's property is not found on GoodyCost,
 * or the index is past the current goods count, a read returns null and a write does nothing.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using BrokerDataClasses.DTS;

namespace BrokerDataClasses.CostCalculation
{
    /// <summary>
    /// Столбец товара добавочного листа ДТС-1: в строке - значение свойства строки у товара ДТС с
    /// номером index. Итоговые графы (свойства без записи) не меняются.
    /// </summary>
    public class GoodyCostPropertyDescriptor : PropertyDescriptor
    {
        private readonly DTS1 fDts;
        private readonly int fIndex;

        /// <summary>
        /// The column name is built from the index, so index 2 gives "Goody2"; MultiEditorsList3
        /// creates one descriptor for each goods index.
        /// </summary>
        public GoodyCostPropertyDescriptor(DTS1 dts, int index)
            : base("Goody" + index, null)
        {
            fDts = dts;
            fIndex = index;
        }

        public override Type ComponentType
        {
            get { return typeof(MultiEditorsRow3); }
        }

        public override bool IsReadOnly
        {
            get { return false; }
        }

        public override Type PropertyType
        {
            get { return typeof(object); }
        }

        public override bool CanResetValue(object component)
        {
            return false;
        }

        public override void ResetValue(object component)
        {
        }

        public override bool ShouldSerializeValue(object component)
        {
            return false;
        }

        public override object GetValue(object component)
        {
            PropertyInfo property = Property(component);
            // The index is checked against Goodys.Count on every read, so a column built for a
            // goods item that no longer exists shows null instead of throwing.
            return property == null || fIndex >= fDts.Goodys.Count ? null : property.GetValue(fDts.Goodys[fIndex], null);
        }

        public override void SetValue(object component, object value)
        {
            PropertyInfo property = Property(component);
            if (property == null || !property.CanWrite || fIndex >= fDts.Goodys.Count)
                return;
            object converted;
            // For a decimal property, empty or whitespace text becomes 0. Other text is parsed in
            // the current culture, so "1,5" gives 1.5 where the comma is the decimal separator,
            // and non-numeric text throws FormatException.
            if (property.PropertyType == typeof(decimal))
            {
                string text = Convert.ToString(value, CultureInfo.CurrentCulture);
                converted = string.IsNullOrWhiteSpace(text) ? 0M : Convert.ToDecimal(value, CultureInfo.CurrentCulture);
            }
            else
            {
                // Any other property gets the value as text in the current culture; null stays
                // null.
                converted = value == null ? null : Convert.ToString(value, CultureInfo.CurrentCulture);
            }
            property.SetValue(fDts.Goodys[fIndex], converted, null);
            // Handlers added through AddValueChanged are told about the change only after the
            // value is written to the goods item.
            OnValueChanged(component, EventArgs.Empty);
        }

        private static PropertyInfo Property(object component)
        {
            MultiEditorsRow3 row = component as MultiEditorsRow3;
            // The property is found by the row's PropertyName on GoodyCost, not on the row itself;
            // a non-row component or an unknown name gives null.
            return row == null ? null : typeof(GoodyCost).GetProperty(row.PropertyName);
        }
    }
}
