/*
 * Binds the KDT main sheet's header editors one-way to the assigned KDT, then shows its first
 * goods item in the goods editor and that item's box 47 lines in GridG47. ReLink redoes only the
 * goods part, and focusing the grid opens the box 47 editor as a layer of the shared LayerManager.
 */
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using BrokerDataClasses.KDT;
using DevExpress.Xpf.Editors;

namespace Broker.KDT
{
    /// <summary>
    /// The KDT's main sheet (КДТ-1): the procedure direction, the KDT's and its declaration's numbers and goods item 1
    /// with its box 47; the other goods are on the KDT goods sheet (KDTGoods).
    /// </summary>
    public partial class KDTMain : UserControl
    {
        BrokerDataClasses.KDT.KDT fData;

        public KDTMain()
        {
            InitializeComponent();
        }

        public LayerManager LayerManager { get; set; }

        public BrokerDataClasses.KDT.KDT DataSource
        {
            get { return fData; }
            set
            {
                // Assigning the same KDT again returns here, so the bindings are not rebuilt.
                if (fData == value)
                    return;
                fData = value;
                g1_1.SetBinding(BaseEdit.EditValueProperty, new Binding("DirectionName") { Source = fData.Regime, Mode = BindingMode.OneWay });
                gA.SetBinding(BaseEdit.EditValueProperty, new Binding("StringValue") { Source = fData.gA, Mode = BindingMode.OneWay });
                // gADT is bound only when ElGADT exists; otherwise it keeps whatever binding it
                // had before.
                if (fData.ElGADT != null)
                    gADT.SetBinding(BaseEdit.EditValueProperty, new Binding("StringValue") { Source = fData.ElGADT, Mode = BindingMode.OneWay });
                ReLink();
            }
        }

        /// <summary>
        /// Shows goods item 1 again (after the goods changed).
        /// </summary>
        public void ReLink()
        {
            // The LayerManager is handed to the goods editor before the empty check, so the editor
            // gets it even when there are no goods.
            eGoods1.LayerManager = LayerManager;
            if (fData == null || fData.Goodys.Count == 0)
                return;
            eGoods1.DataSource = fData.Goodys[0];
            G47Kdt g47 = fData.Goodys[0].g47 as G47Kdt;
            // A box 47 that isn't a G47Kdt leaves the grid empty.
            GridG47.ItemsSource = g47 != null ? g47.ResultList : null;
        }

        private void GridG47_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // This skips while the manager is stepping back or an eG47 is already the active
            // layer, so refocusing the grid doesn't stack a second editor.
            if (LayerManager == null || LayerManager.DoBack || LayerManager.ActiveLayer.GetType() == typeof(Broker.GTD.eG47))
                return;
            Broker.GTD.eG47 editor = new Broker.GTD.eG47();
            editor.DataSource = fData.Goodys[0].g47 as G47Kdt;
            // The layer opens 10 units right of and below canvas47's top-left corner on the
            // canvas.
            LayerManager.AddLayer((int)Canvas.GetLeft(canvas47) + 10, (int)Canvas.GetTop(canvas47) + 10, editor, GridG47);
        }
    }
}
