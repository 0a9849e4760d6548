/*
 * Chooses the foreground brush for a grid cell from three bound values: a visible index, a column
 * index and the cell's GridColumn, whose Tag holds the row's customs cost record. The record's
 * method code, or its base method code when the code is "6", picks one column index per method.
 * That cell turns red when NationalDeclaredCustomsCost differs from DT_G45 and blue when they
 * match. Every other cell is black.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Data;
using System.Windows.Markup;
using System.Globalization;
using BrokerDataClasses.DTS2;
using DevExpress.Xpf.Grid;

namespace Broker.DTS2
{
    public class DTSForegroundConverter : MarkupExtension, IMultiValueConverter
    {
        /// <summary>
        /// Returning the instance lets XAML create and use the converter inline, without declaring
        /// it as a resource.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        /// <summary>
        /// Reads values[0] to values[2], so the binding must supply at least three values. A new
        /// blue brush is created on every matching call.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Any source still unset, such as during layout before bindings resolve, makes the
            // cell black.
            if (values[0] != DependencyProperty.UnsetValue && values[1] != DependencyProperty.UnsetValue && values[2] != DependencyProperty.UnsetValue)
            {
                int visibleIndex    = (int)values[0];
                int columnIndex     = (int)values[1];
                GridColumn gridColumn  = values[2] as GridColumn;
                // A column without a GridColumn in values[2] leaves item null, so the default
                // black is returned.
                GoodsCustomsCostType item = gridColumn != null ? (GoodsCustomsCostType)gridColumn.Tag : null;

                // Group and Description columns stay black even for a matching record.
                if (item != null && gridColumn.Name != "Group" && gridColumn.Name != "Description")
                {
                    // Methods 2 and 3, directly or as the base of method 6, check column 20.
                    if (item.MethodNumberCode == "2" || item.MethodNumberCode == "3" 
                        || (item.MethodNumberCode == "6" && (item.BaseMethodNumberCode == "2" || item.BaseMethodNumberCode == "3")))
                    {
                        if (columnIndex == 20)
                        {
                            // For example, code "6" with base "2" in column 20 gives red if the
                            // two costs differ, otherwise opaque blue (50, 80, 150).
                            if (item.NationalDeclaredCustomsCost != item.DT_G45)
                                return Brushes.Red;
                            return new SolidColorBrush(
                                Color.FromArgb(
                                    255
                                    , 50, 80, 150
                                    ));
                        }
                    }
                    // Method 4 checks column 9 instead.
                    if (item.MethodNumberCode == "4" || (item.MethodNumberCode == "6" && item.BaseMethodNumberCode == "4"))
                    {
                        if (columnIndex == 9)
                        {
                            if (item.NationalDeclaredCustomsCost != item.DT_G45)
                                return Brushes.Red;
                            return new SolidColorBrush(
                                Color.FromArgb(
                                    255
                                    , 50, 80, 150
                                   ));
                        }
                    }
                    // Method 5 checks column 15.
                    if (item.MethodNumberCode == "5" || (item.MethodNumberCode == "6" && item.BaseMethodNumberCode == "5"))
                    {
                        if (columnIndex == 15)
                        {
                            if (item.NationalDeclaredCustomsCost != item.DT_G45)
                                return Brushes.Red;
                            return new SolidColorBrush(
                                Color.FromArgb(
                                    255
                                    , 50, 80, 150
                                    ));
                        }
                    }
                    // Method 1 checks column 23.
                    if (item.MethodNumberCode == "1" || (item.MethodNumberCode == "6" && item.BaseMethodNumberCode == "1"))
                    {
                        if (columnIndex == 23)
                        {
                            if (item.NationalDeclaredCustomsCost != item.DT_G45)
                                return Brushes.Red;
                            return new SolidColorBrush(
                                Color.FromArgb(
                                    255
                                    , 50, 80, 150
                                    ));
                        }
                    }
                }
            }
            // Reached for unset inputs, a missing record, excluded columns, unmatched codes, or a
            // column index other than the one chosen for the method.
            return Brushes.Black;
        }

        /// <summary>
        /// The conversion is one-way, so writing a brush back to the sources is rejected.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
