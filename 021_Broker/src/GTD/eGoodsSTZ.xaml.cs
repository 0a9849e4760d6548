/*
 * Pages through DataSource.List one record at a time. fIndex marks the current record, DoLink
 * rebinds the description and quantity editors to it, and UpdatePositionInfo shows a 1-based
 * position and the total count. When DataSource is set, the first record is shown, or a record is
 * created if the list is empty. Add, Remove, Prev and Next all move fIndex and then rebind. When
 * the description canvas gets focus, a separate eGoodsGroupDescription layer opens through the
 * LayerManager, bound to the current record. Unload calls ClearEmpty on the data.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BrokerDataClasses;
using System.Windows.Data;

namespace Broker.GTD
{
    public partial class eGoodsSTZ : UserControl
    {
        #region Properties
        public static readonly DependencyProperty DataSourceProperty;
        #endregion
        #region Variables
        /// <summary>
        /// Zero-based index into DataSource.List; it becomes -1 only briefly in Remove, when the
        /// last record is deleted.
        /// </summary>
        int fIndex;
        #endregion

        #region Constructor
        public eGoodsSTZ()
        {
            this.InitializeComponent();
        }
        static eGoodsSTZ()
        {
            PropertyMetadata md = new PropertyMetadata(DataSourceChanged);
            DataSourceProperty = DependencyProperty.Register("DataSource", typeof(BrokerDataClasses.GoodsSTZType), typeof(eGoodsSTZ), md);
        }
        public BrokerDataClasses.GoodsSTZType DataSource
        {
            get
            {
                return (this.GetValue(DataSourceProperty) as BrokerDataClasses.GoodsSTZType);
            }
            set
            {
                SetValue(DataSourceProperty, value);
            }
        }
        private static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null)
                throw new Exception("eGoodsSTZ.DataSource не может быть null.");
            eGoodsSTZ ctrl = (eGoodsSTZ)sender;
            if (e.NewValue is BrokerDataClasses.GoodsSTZType)
            {
                BrokerDataClasses.GoodsSTZType data = (BrokerDataClasses.GoodsSTZType)e.NewValue;
                // An empty list gets a new record through Add, which also sets fIndex and binds
                // it; otherwise the view starts at record 0.
                if (data.List.Count == 0)
                {
                    ctrl.Add();
                }
                else
                {
                    ctrl.fIndex = 0;
                    ctrl.DoLink(data.List[0]);
                    ctrl.UpdatePositionInfo();
                }
            }
        }
        #endregion
        private void bClose_Click(object sender, RoutedEventArgs e)
        {
            (Tag as LayerManager).BackLayer(Grid.GetZIndex(this));
        }

        private void canvasDescr_GotKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            // Opens a layer only when the LayerManager is not going back and the active layer is
            // not already a description editor, so returning focus does not stack duplicate
            // layers.
            if (!(Tag as LayerManager).DoBack && (Tag as LayerManager).ActiveLayer.GetType() != typeof(eGoodsGroupDescription))
            {
                eGoodsGroupDescription f = new eGoodsGroupDescription();
                f.Title.Text = "Описание и характеристика товаров";
                Binding b = new Binding("GoodsGroupDescription");
                // Bound to whichever record is current when the layer opens; OneWay, so only the
                // source reference flows to the layer.
                b.Source = DataSource.List[fIndex];
                b.Mode = System.Windows.Data.BindingMode.OneWay;
                f.SetBinding(Broker.GTD.eGoodsGroupDescription.DataSourceProperty, b);
                (Tag as LayerManager).AddLayer(80, 50 + (int)Canvas.GetTop(this), f, eGoodsGroupDescription);
                // Puts focus on the description editor within the new layer's own focus scope.
                System.Windows.Input.FocusManager.SetFocusedElement(System.Windows.Input.FocusManager.GetFocusScope(f), f.eGoodsDescription);
            }
        }

        private void linkGoodsGroupDescription_Click(object sender, RoutedEventArgs e)
        {
            // Reuses the focus handler with null arguments, which it never reads.
            canvasDescr_GotKeyboardFocus(null, null);
        }
        private void UpdatePositionInfo()
        {
            // Example: fIndex 0 with 3 records shows "1" and "3".
            eRecNum.Text = (fIndex + 1).ToString();
            tbCountRec.Text = DataSource.List.Count.ToString();
        }
        private void DoPrev()
        {
            // Stops at the ends and never wraps around.
            if (fIndex > 0)
            {
                fIndex--;
                DoLink(DataSource.List[fIndex]);
                UpdatePositionInfo();
            }
        }
        private void DoNext()
        {
            if (fIndex < (DataSource.List.Count - 1))
            {
                fIndex++;
                DoLink(DataSource.List[fIndex]);
                UpdatePositionInfo();
            }
        }
        private void Add()
        {
            var item = new GoodsSTZTypeRec(DataSource.MainObject);
            DataSource.List.Add(item);
            // The new record is appended and becomes the current one.
            fIndex = DataSource.List.Count - 1;
            DoLink(DataSource.List[fIndex]);
            UpdatePositionInfo();
        }
        private void Remove()
        {
            DataSource.List.RemoveAt(fIndex);
            // After a removal the last record becomes current, not a neighbour. Example: with 3
            // records, removing index 0 leaves fIndex at 1. An empty list gives -1, which closes
            // the layer without rebinding.
            fIndex = DataSource.List.Count - 1;
            if (fIndex == -1)
            {
                bClose_Click(null, null);
                return;
            }
            DoLink(DataSource.List[fIndex]);
            UpdatePositionInfo();
        }
        private void DoLink(GoodsSTZTypeRec data)
        {
            // A null record leaves the editors bound to the previous record.
            if (data != null)
            {
                Binding b = new Binding("StringValue");
                b.Source = data.GoodsGroupDescription;
                b.Mode = System.Windows.Data.BindingMode.TwoWay;
                // The description edits StringValue of the record's GoodsGroupDescription two way;
                // the quantity control receives SupplementaryQuantity one way as its DataSource.
                eGoodsGroupDescription.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, b);
                b = new Binding("SupplementaryQuantity");
                b.Source = data;
                b.Mode = System.Windows.Data.BindingMode.OneWay;
                eQuantity1.SetBinding(CommonControls.eQuantity.DataSourceProperty, b);
            }
        }

        private void bPrior_Click(object sender, RoutedEventArgs e)
        {
            DoPrev();
        }

        private void bNext_Click(object sender, RoutedEventArgs e)
        {
            DoNext();
        }

        private void bAdd_Click(object sender, RoutedEventArgs e)
        {
            Add();
        }

        private void bDelete_Click(object sender, RoutedEventArgs e)
        {
            // The record is removed only after the user confirms with Yes.
            if (MessageBox.Show("Вы действительно хотите удалить выбранную запись?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                Remove();
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Throws if DataSource was never set.
            DataSource.ClearEmpty();
        }
    }
}
