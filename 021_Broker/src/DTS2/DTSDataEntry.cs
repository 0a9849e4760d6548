/*
 * Supplies what a data-entry grid needs to show a DTSEditList: a method ID and name pair for
 * pickers, a property descriptor that exposes one column of the edit list, and a template selector
 * that picks a cell editor. The grid treats each row as an integer row number. Each descriptor
 * reads and writes a cell by passing that number and its own column index to the edit list. The
 * template selector takes the same kind of edit list in its constructor and chooses an editor
 * template from the list's ListType, the column name and the row handle.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using CommonControl;
using Core;
using BrokerDataClasses.DTS2;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Data;

namespace Broker.DTS2
{
    /// <summary>
    /// Pairs a numeric method ID with its display name; GoodsMethodWindow fills a combo with these,
    /// showing Name and using ID as the item's value.
    /// </summary>
    public class DTSMethodInfo
    {
        public int ID { get; set; }

        public string Name { get; set; }
    }

    /// <summary>
    /// Describes one column of a DTSEditList to the grid, so columns need not be real properties:
    /// the row object is an int row number and the column is fIndex.
    /// </summary>
    public class DTSPropertyDescriptor : PropertyDescriptor
    {
        private string fPropertyName;
        private bool fIsReadOnly;
        private readonly DTSEditList fEditList;
        private int fIndex;
        /// <summary>
        /// flsystem becomes IsReadOnly; no attributes are passed to the base, so the descriptor
        /// carries only its name.
        /// </summary>
        public DTSPropertyDescriptor(DTSEditList editList, int index, string propertyName, bool flsystem)
            : base(propertyName, null)
        {
            fEditList = editList;
            fPropertyName = propertyName;
            fIndex = index;
            fIsReadOnly = flsystem;
        }

        public int Index
        {
            get
            {
                return fIndex;
            }
        }

        public override bool CanResetValue(object component)
        {
            return false;
        }

        /// <summary>
        /// component is unboxed to int, so any row object that is not a boxed int throws
        /// InvalidCastException; the value is looked up in the edit list at (row, fIndex).
        /// </summary>
        public override object GetValue(object component)
        {
            return fEditList.GetPropertyValue((int)component, fIndex);
        }

        /// <summary>
        /// Writes go straight back to the edit list at the same (row, column) pair, so the edit
        /// list holds all cell storage.
        /// </summary>
        public override void SetValue(object component, object val)
        {
            fEditList.SetPropertyValue((int)component, fIndex, val);
        }

        public override bool IsReadOnly
        {
            get
            {
                return fIsReadOnly;
            }
        }

        public override string Name
        {
            get
            {
                return fPropertyName;
            }
        }

        public override Type ComponentType
        {
            get
            {
                return typeof(DTSEditList);
            }
        }

        /// <summary>
        /// Every column reports object, so the type says nothing about cell content; per-cell
        /// editors come from DTSTemplateSelector instead.
        /// </summary>
        public override Type PropertyType
        {
            get
            {
                return typeof(object);
            }
        }

        /// <summary>
        /// Does nothing, which matches CanResetValue returning false.
        /// </summary>
        public override void ResetValue(object component)
        {
        }

        public override bool ShouldSerializeValue(object component)
        {
            return true;
        }
    }

    /// <summary>
    /// Chooses a cell template from the edit list's ListType, the column name and the row handle.
    /// </summary>
    public class DTSTemplateSelector : DataTemplateSelector
    {
        private readonly DTSEditList fEditList;
        public DTSTemplateSelector(DTSEditList editList)
        {
            fEditList = editList;
        }

        public override System.Windows.DataTemplate SelectTemplate(object item, System.Windows.DependencyObject container)
        {
            // Both casts throw InvalidCastException unless the item is GridCellData whose Data is
            // a RowTypeDescriptor.
            GridCellData data = (GridCellData)item;
            RowTypeDescriptor rtd = (RowTypeDescriptor)data.Data;
            // Each list type has its own branch: Description gets a special template only on
            // listed rows, and columns other than Group and Description get a text, quantity or
            // numeric editor by row. Example for DTS236: a value column on row 16 gets
            // DTSQuantityEdit, and on row 3 it gets DTSNumericEdit.
            if (fEditList.ListType == DTSEditListType.DTS236)
            {
                // A Description cell on any other row, and every Group cell, matches neither
                // branch and ends at the null return. FindResource searches upward from the cell
                // container and throws if the key is missing.
                if (data.Column.Name == "Description" && rtd.RowHandle.Value == 19)
                    return (DataTemplate)(container as FrameworkElement).FindResource("DTS236G18B");
                else
                    if (data.Column.Name != "Group" && data.Column.Name != "Description")
                    {
                        if (rtd.RowHandle.Value == 4 || rtd.RowHandle.Value == 11)
                            return (DataTemplate)(container as FrameworkElement).FindResource("DTSTextEdit");
                        if (rtd.RowHandle.Value == 16 || rtd.RowHandle.Value == 17)
                            return (DataTemplate)(container as FrameworkElement).FindResource("DTSQuantityEdit");
                        return (DataTemplate)(container as FrameworkElement).FindResource("DTSNumericEdit");
                    }
            }
            if (fEditList.ListType == DTSEditListType.DTS46)
            {
                // Row 8's Description cell shares the DTS236G18B template with row 19 of DTS236.
                if (data.Column.Name == "Description" && rtd.RowHandle.Value == 8)
                    return (DataTemplate)(container as FrameworkElement).FindResource("DTS236G18B");
                else
                    if (data.Column.Name != "Group" && data.Column.Name != "Description")
                    {
                        if (rtd.RowHandle.Value == 0)
                            return (DataTemplate)(container as FrameworkElement).FindResource("DTS46G11");
                        if (rtd.RowHandle.Value == 6)
                            return (DataTemplate)(container as FrameworkElement).FindResource("DTSQuantityEdit");
                        return (DataTemplate)(container as FrameworkElement).FindResource("DTSNumericEdit");
                    }
            }

            if (fEditList.ListType == DTSEditListType.DTS56)
            {
                // Here Description cells are matched row by row; Description on rows other than 11
                // and 14 falls through to null.
                if (data.Column.Name == "Description")
                {
                    if (rtd.RowHandle.Value == 11)
                        return (DataTemplate)(container as FrameworkElement).FindResource("DTS56G15");
                    if (rtd.RowHandle.Value == 14)
                        return (DataTemplate)(container as FrameworkElement).FindResource("DTS236G18B");
                }
                else
                    if (data.Column.Name != "Group" && data.Column.Name != "Description")
                    {
                        if (rtd.RowHandle.Value == 10)
                            return (DataTemplate)(container as FrameworkElement).FindResource("DTSTextEdit");
                        return (DataTemplate)(container as FrameworkElement).FindResource("DTSNumericEdit");
                    }
            }

            if (fEditList.ListType == DTSEditListType.DTS6_1)
            {
                // Seven Description rows get their own templates here; row 13 shows DTS61G17Name
                // in Description and a text editor in the value columns.
                if (data.Column.Name == "Description")
                {
                    if (rtd.RowHandle.Value == 0)
                        return (DataTemplate)(container as FrameworkElement).FindResource("DTS61G11A");
                    if (rtd.RowHandle.Value == 1)
                        return (DataTemplate)(container as FrameworkElement).FindResource("DTS61G11A2");
                    if (rtd.RowHandle.Value == 2)
                        return (DataTemplate)(container as FrameworkElement).FindResource("DTS61G11B");
                    if (rtd.RowHandle.Value == 12)
                        return (DataTemplate)(container as FrameworkElement).FindResource("DTS61G17");
                    if (rtd.RowHandle.Value == 13)
                        return (DataTemplate)(container as FrameworkElement).FindResource("DTS61G17Name");
                    if (rtd.RowHandle.Value == 14)
                        return (DataTemplate)(container as FrameworkElement).FindResource("DTS61G18");
                    if (rtd.RowHandle.Value == 22)
                        return (DataTemplate)(container as FrameworkElement).FindResource("DTS236G18B");
                }
                else
                    if (data.Column.Name != "Group" && data.Column.Name != "Description")
                    {
                        if (rtd.RowHandle.Value == 13)
                            return (DataTemplate)(container as FrameworkElement).FindResource("DTSTextEdit");
                        return (DataTemplate)(container as FrameworkElement).FindResource("DTSNumericEdit");
                    }
            }
            // Reached for Group cells, for unlisted Description rows and for any ListType without
            // a branch; null leaves the template to the grid.
            return null;
        }
    }
}
