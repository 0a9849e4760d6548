/*
 * Browses and edits the extra goods list of a GTD one item at a time. GoodyIndex is a 1-based
 * position in ListGoodys, and setting it rebinds the eGoods1 editor through DoLink.
 * FillComboGoodyNums builds _numTOinx, which labels each item "N. k", where N is its total goody
 * number and k is its running number within that total goody, and then sorts the labels. The
 * combo, GoodyIndexStr and the Next and Prior buttons all move through that order. The list's
 * ListChanged event keeps the count and labels current, and removing the last item closes the
 * selected tab of the MainWindow.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using BrokerDataClasses;

namespace Broker.GTD
{
    /// <summary>
    /// Interaction logic for GTDGoodsList.xaml
    /// </summary>
    public partial class GTDGoodsList : UserControl, INotifyPropertyChanged
    {
        #region Fields (3)

        /// <summary>
        /// Holds the 1-based position of the shown item in ListGoodys; DoLink and the handlers
        /// subtract 1 to index the list.
        /// </summary>
        private int fGoodyIndex;
        private BrokerDataClasses.GTD fData;

        #endregion Fields (3)

        public GTDGoodsList()
        {
            InitializeComponent();

            // Starts at the first item. The binding makes the combo read and write the position as
            // a label through GoodyIndexStr.
            fGoodyIndex = 1;
            Binding bndText = new Binding("GoodyIndexStr"){Source = this};
            eSelectedNum.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, bndText);
        }
        #region Properties (4)

        protected LayerManager fLayerManager;
        public LayerManager LayerManager
        {
            get { return fLayerManager; }
            // Moves canvasp1 out of canvasOsn into the layer manager's panel, tags it
            // DisableEffect and registers it for focus. The value must not be null because its
            // Panel is used at once.
            set
            {
                fLayerManager = value;
                Canvas canvasp1 = this.canvasp1;
                canvasp1.Tag = "DisableEffect";
                canvasOsn.Children.Remove(canvasp1);
                fLayerManager.Panel.Children.Add(canvasp1);
                fLayerManager.AddPanelGotFocus(canvasp1);
            }
        }

        public BrokerDataClasses.GTD DataSource
        {
            get { return fData; }
            set
            {
                // Setting the same object does nothing. The handler moves from the old list to the
                // new one, so only the current GTD updates this control, and a null value fails at
                // ListGoodys. DoLink runs with the index kept from before, and then the labels are
                // rebuilt.
                if (fData == value)
                    return;

                if (fData != null)
                    fData.ListGoodys.ListChanged -= Goodys_ListChanged;

                fData = value;
                fData.ListGoodys.ListChanged += Goodys_ListChanged;
                DoPropertyChange("GoodyCount");
                DoLink();
                FillComboGoodyNums();
            }
        }

        private void Goodys_ListChanged(object sender, ListChangedEventArgs e)
        {
            DoPropertyChange("GoodyCount");

            // Every list change refreshes the count, but labels are rebuilt only when items are
            // added or removed.
            if (e.ListChangedType == ListChangedType.ItemAdded || e.ListChangedType == ListChangedType.ItemDeleted)
                FillComboGoodyNums();
        }

        /// <summary>
        /// Holds the items in display order. Each entry has an item's list index, its label Gnum
        /// and its sort key Fin.
        /// </summary>
        private GnumToIndex[] _numTOinx;
        private void FillComboGoodyNums()
        {
            if (fData.fClearingList)
                return;
            if(DataSource != null)
            {
                int Count = DataSource.ListGoodys.Count;
                _numTOinx = new GnumToIndex[Count];
                eSelectedNum.Items.Clear();

                // Total goodies ordered by number. Each one is a fresh totGoodis_num_id whose
                // counter i starts at 0 on every rebuild.
                var totGoodys = (from s in DataSource.Goodys
                            where s.IsTotalGoody == true
                            orderby s.GoodyNum
                            select new
                                       totGoodis_num_id
                                       {
                                           id = s.ID, num = s.GoodyNum
                                       }).ToArray();

                for (int i = 0; i < Count; i++)
                {
                    GTDGoody d = DataSource.ListGoodys[i];


                    _numTOinx[i].Index = i;
                    // Because totGoodis_num_id is a class, tid.i++ advances the counter stored in
                    // totGoodys, so the k-th item of a total goody gets k. Example: with total
                    // goodies 1 and 2 and items pointing to [2, 1, 2], the labels are "2. 1", "1.
                    // 1" and "2. 2". Items whose TotalGoodyID matches no total goody keep their
                    // default label and key.
                    totGoodis_num_id tid = totGoodys.FirstOrDefault(s => s.id == d.TotalGoodyID);
                    if (tid != null)
                    {
                        tid.i++;
                        _numTOinx[i].Gnum = tid.num.ToString(CultureInfo.InvariantCulture) + ". " + tid.i.ToString();
                        // tid.i/10000 is integer division, so below 10000 items Fin is just the
                        // total goody number. The stable OrderBy then keeps items of one total
                        // goody in list order, giving "1. 1", "2. 1", "2. 2" in the example.
                        _numTOinx[i].Fin = tid.num + tid.i/10000;
                    }
                }

                _numTOinx = _numTOinx.OrderBy(s => s.Fin).ToArray();
                // The combo lists only labels, so its positions match _numTOinx positions, not
                // list indexes.
                eSelectedNum.ItemsSource = _numTOinx.Select(s => s.Gnum).ToArray();
                eSelectedNum.SelectedIndex = 0;
            }
        }

        private void eSelectedNum_KeyUp(object sender, KeyEventArgs e)
        {
            // Enter bounces focus to bPrior and back to the combo, the same step taken when the
            // selection changes.
            if (e.Key == Key.Return)
            {
                bPrior.Focus();
                eSelectedNum.Focus();
            }
        }

        private void eSelectedNum_SelectedIndexChanged(object sender, RoutedEventArgs e)
        {
            bPrior.Focus();
            eSelectedNum.Focus();
        }

        private void eSelectedNum_Validate(object sender, DevExpress.Xpf.Editors.ValidationEventArgs e)
        {
            
        }

        public int GoodyIndex
        {
            get { return fGoodyIndex; }
            set
            {
                // Negative positions are rejected. Both notifications go out before DoLink rebinds
                // the editor.
                if (value < 0)
                    throw new Exception("Отрицательное значение номера товара");
                fGoodyIndex = value;
                DoPropertyChange("GoodyIndex");
                DoPropertyChange("GoodyIndexStr");
                DoLink();
            }
        }

        public string GoodyIndexStr
        {
            get
            {
                // Returns the label of the entry whose list index is GoodyIndex - 1, or a single
                // space before the labels are first built.
                if (_numTOinx != null)
                    return _numTOinx.FirstOrDefault(s => s.Index == fGoodyIndex-1).Gnum;
                return " ";
            }
            set
            {
                // Finds the entry by its label and turns its 0-based list index back into a
                // 1-based position.
                GoodyIndex = _numTOinx.FirstOrDefault(s => s.Gnum == value).Index + 1;
            }
        }

        public int GoodyCount
        {
            get
            {
                if (fData == null)
                    return 0;
                return fData.ListGoodys.Count;
            }
        }

        #endregion Properties (4)

        #region Methods (22)

        public void ReLink()
        {
            // An empty list closes the selected tab of the first MainWindow found up the Parent
            // chain, and nothing happens if there is none. Otherwise the first item is shown.
            if (fData.ListGoodys.Count == 0)
            {
                FrameworkElement elem = Parent as FrameworkElement;
                while (elem != null)
                {
                    if (elem is MainWindow)
                    {
                        (elem as MainWindow).Tabs.Items.Remove((elem as MainWindow).Tabs.SelectedItem);
                        return;
                    }

                    elem = elem.Parent as FrameworkElement;
                }

                return;
            }

            GoodyIndex = 1;
        }

        protected void DoLink()
        {
            // The layer manager is passed on before the bounds check, so it reaches eGoods1 even
            // when no item is linked.
            eGoods1.LayerManager = fLayerManager;
            // A position past the end leaves the editor on its previous item. With 3 items,
            // GoodyIndex 4 gives 3 <= 3 and returns.
            if (fData.ListGoodys != null && fData.ListGoodys.Count <= fGoodyIndex - 1) return;
            eGoods1.DataSource = fData.ListGoodys[fGoodyIndex - 1];
            // The shown item's price information is selected by its g34 code and its g33 value.
            fData.ListGoodys[fGoodyIndex - 1].PriceInformation.Select(fData.ListGoodys[fGoodyIndex - 1].g34.Code,
                                                                           fData.ListGoodys[fGoodyIndex - 1].g33);
            DataSource_HasDataChanged(null, null);
        }

        private void DataSource_HasDataChanged(object sender, EventArgs e)
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void DoPropertyChange(string property)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }

        #region Event Handlers (7)

        private void bAdd_Click(object sender, RoutedEventArgs e)
        {
            // The dialog picks the total goody that the new item belongs to, and its owner is the
            // layer manager's owner window.
            SelectTotalGoodyWindow win = new SelectTotalGoodyWindow(DataSource);
            win.Owner = fLayerManager.Owner;
            if (win.ShowDialog() == true)
            {
                GTDGoody data = new GTDGoody(fData) {IsListGoodys = true};
                data.TotalGoodyID = win.SelectedGoody.ID;
                data.g34.Assign(win.SelectedGoody.g34);
                data.g36.Assign(win.SelectedGoody.g36);
                // DontRecalc is set while g33 and TnvedDopCode are copied and is cleared in
                // finally, so it is reset even when a setter throws.
                data.DontRecalc = true;
                try
                {
                    data.g33 = win.SelectedGoody.g33;
                    data.TnvedDopCode = win.SelectedGoody.TnvedDopCode;
                }
                finally
                {
                    data.DontRecalc = false;
                }
                eGoods1.LayerManager = fLayerManager;
                // Adding raises ListChanged, which rebuilds the labels before GoodyIndex points at
                // the new item. The total goody's sums are recalculated last.
                fData.ListGoodys.Add(data);
                GoodyIndex = fData.ListGoodys.IndexOf(data) + 1;
                DataSource.CalcSumListGoodys(data.TotalGoodyID);
            }
        }

        private void bDelete_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show("Удалить дополнительное наименование?", "Внимание!", MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
            {
                int ind = GoodyIndex;
                // The TotalGoodyID is read before RemoveAt, because the item is gone afterwards
                // and its total goody's sums still need recalculating.
                Guid tgid = fData.ListGoodys[GoodyIndex - 1].TotalGoodyID;
                fData.ListGoodys.RemoveAt(GoodyIndex - 1);
                fData.CalcSumListGoodys(tgid);

                // Removing the last item closes the selected tab of the enclosing MainWindow, as
                // in ReLink.
                if (fData.ListGoodys.Count == 0)
                {
                    FrameworkElement elem = Parent as FrameworkElement;
                    while (elem != null)
                    {
                        if (elem is MainWindow)
                        {
                            (elem as MainWindow).Tabs.Items.Remove((elem as MainWindow).Tabs.SelectedItem);
                            return;
                        }

                        elem = elem.Parent as FrameworkElement;
                    }

                    return;
                }

                // After deleting the last of 3 entries, index 3 becomes 2. After deleting entry 2
                // of 3, it becomes 1. After deleting entry 1, it stays 1 and is relinked.
                if (fData.ListGoodys.Count < GoodyIndex)
                    GoodyIndex = fData.ListGoodys.Count;
                else if (ind > 1)
                    GoodyIndex = ind - 1;
                else
                    GoodyIndex = 1;
            }
        }

        private void bNext_Click(object sender, RoutedEventArgs e)
        {
            // Finds the shown item in display order and moves to the next entry. The last entry
            // has no successor, so the loop stops one short and nothing changes there.
            for (int i = 0; i < _numTOinx.Length - 1; i++)
            {
                if (_numTOinx[i].Index == fGoodyIndex - 1)
                {
                    GoodyIndex = _numTOinx[i+1].Index + 1;
                    break;
                }
            }
            // Reopens the sub-editor that was open last, now for the new item.
            OpenLastGraph();
        }

        private void bPrior_Click(object sender, RoutedEventArgs e)
        {
            // Mirrors bNext_Click but starts at the second entry, so on the first entry nothing
            // changes.
            for (int i = 1; i < _numTOinx.Length; i++)
            {
                if (_numTOinx[i].Index == fGoodyIndex - 1)
                {
                    GoodyIndex = _numTOinx[i-1].Index + 1;
                    break;
                }
            }
            OpenLastGraph();
        }
        #endregion Event Handlers (7)

        public void OpenHelp()
        {
            eGoods1.OpenHelp();
        }

        public void OpenG31()
        {
            // Each OpenG31 variant passes its suffix to Open31: 0 for none, 1 to 6 for the single
            // digits, and 21 to 23 for _2_1 to _2_3.
            eGoods1.Open31(0);
        }

        public void OpenG31_1()
        {
            eGoods1.Open31(1);
        }

        public void OpenG31_2()
        {
            eGoods1.Open31(2);
        }

        public void OpenG31_2_1()
        {
            eGoods1.Open31(21);
        }

        public void OpenG31_2_2()
        {
            eGoods1.Open31(22);
        }

        public void OpenG31_2_3()
        {
            eGoods1.Open31(23);
        }

        public void OpenG31_3()
        {
            eGoods1.Open31(3);
        }

        public void OpenG31_4()
        {
            eGoods1.Open31(4);
        }

        public void OpenG31_5()
        {
            eGoods1.Open31(5);
        }

        public void OpenG31_6()
        {
            eGoods1.Open31(6);
        }

        public void OpenG36()
        {
            eGoods1.Open36();
        }

        public void OpenG39()
        {
            eGoods1.Open39();
        }

        public void OpenG40()
        {
            eGoods1.Open40();
        }

        public void OpenG43()
        {
            eGoods1.Open43();
        }

        public void OpenG44()
        {
            eGoods1.Open44();
        }

        public void OpenLastGraph()
        {
            // Maps the full type name of the last layer to its opener. With no layer manager, an
            // empty name or a name not listed, nothing opens. Two names each lead to OpenG31_1 and
            // to OpenG31_5.
            if (fLayerManager == null || fLayerManager.LastLayerTypeName == null || fLayerManager.LastLayerTypeName == "")
                return;
            if (fLayerManager.LastLayerTypeName == "Broker.GTD.eG31")
            {
                OpenG31();
                return;
            }
            if (fLayerManager.LastLayerTypeName == "Broker.GTD.eAvtoGoodsGroupDescription" || fLayerManager.LastLayerTypeName == "Broker.GTD.eGoodsGroupDescription")
            {
                OpenG31_1();
                return;
            }
            if (fLayerManager.LastLayerTypeName == "Broker.GTD.eGoodsPacking")
            {
                OpenG31_2();
                return;
            }
            if (fLayerManager.LastLayerTypeName == "Broker.GTD.GoodsPackInfo")
            {
                OpenG31_2_1();
                return;
            }
            if (fLayerManager.LastLayerTypeName == "Broker.GTD.eContainers")
            {
                OpenG31_3();
                return;
            }
            if (fLayerManager.LastLayerTypeName == "Broker.GTD.eExcise")
            {
                OpenG31_4();
                return;
            }
            if (fLayerManager.LastLayerTypeName == "Broker.GTD.eGoodsItemDeliveryTerms2" || fLayerManager.LastLayerTypeName == "Broker.GTD.eGoodsItemDeliveryTerms")
            {
                OpenG31_5();
                return;
            }
            if (fLayerManager.LastLayerTypeName == "Broker.GTD.eGoodsConditions")
            {
                OpenG31_6();
                return;
            }
            if (fLayerManager.LastLayerTypeName == "Broker.GTD.eG36")
            {
                OpenG36();
                return;
            }
            if (fLayerManager.LastLayerTypeName == "Broker.GTD.eG39")
            {
                OpenG39();
                return;
            }
            if (fLayerManager.LastLayerTypeName == "Broker.GTD.eG40")
            {
                OpenG40();
                return;
            }
            if (fLayerManager.LastLayerTypeName == "Broker.GTD.eG43")
            {
                OpenG43();
                return;
            }
            if (fLayerManager.LastLayerTypeName == "Broker.GTD.eG44_")
            {
                OpenG44();
                return;
            }
        }

        #endregion Methods (22)
    }


    /// <summary>
    /// Per-rebuild counter for one total goody: id and num identify it, and i counts the items
    /// labelled so far. It is a class so that increments persist on the object FirstOrDefault
    /// returns.
    /// </summary>
    public class totGoodis_num_id
    {
        public Guid id;
        public int num;
        public int i;
    }

}
