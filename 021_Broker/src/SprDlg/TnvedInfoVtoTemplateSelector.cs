/*
 * Chooses the template for a grid cell. Non-reference TnvedInfoRow rows whose trimmed code is
 * exactly ten characters get the check-box template, and every other cell, including ones without
 * row data, gets the empty template.
 */
using BrokerDataClasses.TnvedInfo;
using DevExpress.Xpf.Grid;
using System.Windows;
using System.Windows.Controls;

namespace Broker.SprDlg
{
    public class TnvedInfoVtoTemplateSelector : DataTemplateSelector
    {
        private readonly DataTemplate tnvedInfoVtoCheckBoxTemplate;
        private readonly DataTemplate tnvedInfoVtoEmptyTemplate;

        public TnvedInfoVtoTemplateSelector(DataTemplate tnvedInfoVtoCheckBoxTemplate,
            DataTemplate tnvedInfoVtoEmptyTemplate)
        {
            this.tnvedInfoVtoCheckBoxTemplate = tnvedInfoVtoCheckBoxTemplate;
            this.tnvedInfoVtoEmptyTemplate = tnvedInfoVtoEmptyTemplate;
        }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is EditGridCellData cellData && cellData.RowData != null)
            {
                // For example, a Code of " 0101210000 " trims to ten characters and gets the check
                // box, while a four-character code does not. A null Code gives a null length,
                // which never equals 10.
                if (cellData.RowData.Row is TnvedInfoRow row && !row.IsRef && row.Code?.Trim().Length == 10)
                {
                    return tnvedInfoVtoCheckBoxTemplate;
                }
            }

            return tnvedInfoVtoEmptyTemplate;
        }
    }
}
