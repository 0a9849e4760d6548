/*
 * Picks a template for a grid row. Rows whose TnvedInfoRow is marked IsRef get the template passed
 * to the constructor, and all other rows fall through to the base selector.
 */
using BrokerDataClasses.TnvedInfo;
using DevExpress.Xpf.Grid;
using System.Windows;
using System.Windows.Controls;

namespace Broker.SprDlg
{
    public class TnvedRowTemplateSelector : DataTemplateSelector
    {
        private readonly DataTemplate templateRefTnvedInfoRow;

        public TnvedRowTemplateSelector(DataTemplate templateRefTnvedInfoRow)
        {
            this.templateRefTnvedInfoRow = templateRefTnvedInfoRow;
        }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is RowData rowData &&
                rowData.Row is TnvedInfoRow tnvedInfoRow &&
                tnvedInfoRow.IsRef)
            {
                return templateRefTnvedInfoRow;
            }

            // The base DataTemplateSelector returns null, so this selector supplies no template
            // for non-reference rows.
            return base.SelectTemplate(item, container);
        }
    }
}
