/*
 * Edits the box 52 rows of a transit declaration as a list of G52 items in a grid, with detail
 * editors for the focused row. The constructor, AddNew_click and DeleteAll_OnClick each leave at
 * least one row focused. On unload, rows whose IsEmpty is true are dropped from the list.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using static BrokerDataClasses.AppData;
using BrokerDataClasses.Transit;

namespace Broker.Transit
{
    /// <summary>
    /// Interaction logic for eg52.xaml
    /// </summary>
    public partial class eG52 : UserControl
    {
        BrokerDataClasses.Transit.G52List g52List;
        static eG52 fThis;

        public eG52(BrokerDataClasses.Transit.G52List o)
        {
            InitializeComponent();
            eDocDate.NullValue = System.DateTime.MinValue;
            eGeneralDate.NullValue = System.DateTime.MinValue;
            eGuaranteeDate.NullValue = System.DateTime.MinValue;
            eAddGuaranteeDate.NullValue = System.DateTime.MinValue;
            g52List = o;
            grid.ItemsSource = o.List;

            // An empty list gets one blank G52 tied to the same main object, so the next line
            // always finds a row at index 0.
            if (!o.List.Any()) o.List.Add(new G52(o.MainObject));

            view.FocusedRow = o.List[0];

            Unloaded += (sender, args) =>
            {
                // ToList snapshots the matches before removal, so the list is not changed while it
                // is being enumerated.
                foreach (var s in g52List.List.Where(s => s.IsEmpty()).ToList()) g52List.List.Remove(s);
            };

        }
        public System.Windows.UIElement DefaultElement
        {
            get { return this.eMeasureCode; }
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            (this.Tag as LayerManager).BackLayer(Panel.GetZIndex(this));
        }

        private void ClassKeyUp(object sender, KeyEventArgs e)
        {
            // Enter moves focus forward; F2 in the measure code field opens the same lookup as the
            // link.
            if (e.Key == Key.Return)
                ((UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            else
            if (e.Key == Key.F2 && sender==eMeasureCode) linkDocumentCode_Click(null,null);
        }

        private void linkDocumentCode_Click(object sender, RoutedEventArgs e)
        {
            // The lookup runs only when a row is focused, using that row's MeasureCode.
            var f = (G52)view.FocusedRow;
            
            if (f != null)
            {
                Dictionarys.GetDictionary(ESpr.sprG49Raw).Exec(f.MeasureCode);
            }
        }

        private void AddNew_click(object sender, RoutedEventArgs e)
        {
            // New rows share the list's main object and become the focused row.
            var i = new G52(g52List.MainObject);
            g52List.List.Add(i);
            view.FocusedRow = i;
        }

        private void Delete_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                var f = (G52)view.FocusedRow;
                if (f != null) g52List.List.Remove(f);
            }
            catch (System.Exception v)
            {
                System.Windows.MessageBox.Show("Не удаеться удалить. ошибка:\n" + v.Message);
            }
        }

        private void DeleteAll_OnClick(object sender, RoutedEventArgs e)
        {
            g52List.List.Clear();
            // After clearing, one blank row is added and focused, so the grid is never left empty.
            AddNew_click(sender, e);
        }
    }
}
