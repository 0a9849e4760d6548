/*
 * Picks a cell template for four grid columns. SborPrefCode, DutyPrefCode, ExcisePrefCode and
 * NDSPrefCode are each paired with a flag property on the row object: Sbor, Duty, Excise and NDS.
 * A true flag gives the CellEnabled resource and false gives CellDisabled. Any other column, a
 * missing property or a null value gives null.
 */
using System;
using BrokerDataClasses.Spr;
using DevExpress.Xpf.Grid;
using Core;
using Sector.Core;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows;

namespace Broker.SprDlg
{
    public class RegimeTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            GridCellData data = item as GridCellData;
            if (data == null)
                return null;

            // Both resources are looked up before the column is checked, so FindResource throws
            // for every cell if either key is missing.
            DataTemplate CellEnabled = (DataTemplate)((FrameworkElement)container).FindResource("CellEnabled");
            DataTemplate CellDisabled = (DataTemplate)((FrameworkElement)container).FindResource("CellDisabled");

            PropertyDescriptor pd = null;
            if (data.Column.FieldName == "SborPrefCode")
            {
                // The name lookup returns null when the row type has no such property, which ends
                // in the final return null.
                pd = TypeDescriptor.GetProperties(data.Data)["Sbor"];
            }
            else if (data.Column.FieldName == "DutyPrefCode")
            {
                pd = TypeDescriptor.GetProperties(data.Data)["Duty"];
            }
            else if (data.Column.FieldName == "ExcisePrefCode")
            {
                pd = TypeDescriptor.GetProperties(data.Data)["Excise"];
            }
            else if (data.Column.FieldName == "NDSPrefCode")
            {
                pd = TypeDescriptor.GetProperties(data.Data)["NDS"];
            }


            if (pd != null)
            {
                Object value = pd.GetValue(data.Data);
                if (value == null)
                    return null;

                // The unboxing cast throws InvalidCastException if the flag holds a non-bool
                // value.
                if ((bool)value)
                    return CellEnabled;
                else
                    return CellDisabled;

            }
            return null;
        }
    }
}
