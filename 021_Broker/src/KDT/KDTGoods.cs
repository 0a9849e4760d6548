/*
 * Shows one goods entry of a KDT declaration at a time and lets the user move between entries, add
 * them and delete them. The 1-based GoodyIndex picks the entry, and numbering starts at 2. The
 * selector editor is bound to GoodyIndex and the count label to GoodyCount. Every index change
 * goes through DoLink, which points the goods editor, the G47 grid and the price lookup at that
 * entry. Deleting the last extra entry closes the enclosing tab of the main window instead of
 * moving the index.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using static BrokerDataClasses.Service.GTDService;
using BrokerDataClasses.Service;
using eG47 = Broker.GTD.eG47;
using BrokerDataClasses.Service.G47Recalc;
using DevExpress.Xpf.Editors;

namespace Broker.KDT
{
    public partial class KDTGoods : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// A 1-based position in fData.Goodys. It is set to 2 in the constructor and after resets,
        /// and navigation never goes below 2, so the first entry is never shown here.
        /// </summary>
        int fGoodyIndex = 0;
        BrokerDataClasses.KDT.KDT fData;
        LayerManager fLayerManager = null;
        public LayerManager LayerManager
        {
            get { return fLayerManager; }
            set 
            { 
                fLayerManager = value; 
            }
        }

        public KDTGoods()
        {
            InitializeComponent();
            fGoodyIndex = 2;

            // Both bindings use this control as the source, so they refresh only through the
            // PropertyChanged events raised by DoPropertyChange.
            System.Windows.Data.Binding bn = new System.Windows.Data.Binding("GoodyIndex");
            bn.Source = this;
            eSelectedNum.SetBinding(BaseEdit.EditValueProperty, bn);
            bn = new System.Windows.Data.Binding("GoodyCount");
            bn.Source = this;
            lGoodyCount.SetBinding(ContentProperty, bn);
        }

        public BrokerDataClasses.KDT.KDT DataSource
        {
            get { return fData; }
            set 
            { 
                // Assigning the same object again is ignored, so the ListChanged handler is not
                // attached twice to one list.
                if (fData == value)
                    return;
                fData = value;
                fData.Goodys.ListChanged += new ListChangedEventHandler(Goodys_ListChanged);
                // Moves a leftover index from an earlier document back to 2 when it lies past the
                // end of the new list. Without this, DoLink would index beyond Goodys.
                if (fGoodyIndex > fData.Goodys.Count)
                {
                    fGoodyIndex = 2;
                    DoPropertyChange("GoodyIndex");
                }
                DoPropertyChange("GoodyCount");
                DoLink();
                FillComboGoodyNums();
            }
        }
        /// <summary>
        /// Any list change refreshes the count label. Only an added or deleted item refills the
        /// number list, because only those change the count.
        /// </summary>
        void Goodys_ListChanged(object sender, ListChangedEventArgs e)
        {
            DoPropertyChange("GoodyCount");
            if (e.ListChangedType == ListChangedType.ItemAdded || e.ListChangedType == ListChangedType.ItemDeleted)
            {
                FillComboGoodyNums();
            }
        }

        private void FillComboGoodyNums()
        {
            if (DataSource != null)
            {

                eSelectedNum.Items.Clear();
                // Starts at i = 1 and adds i + 1, so the list offers 2 up to Count. For example,
                // with 4 goods the entries are 2, 3 and 4, which matches the range accepted by
                // eSelectedNum_Validate.
                for (int i = 1; i < DataSource.Goodys.Count; i++)
                {
                    eSelectedNum.Items.Add(i + 1);

                }
            }
        }

        private void eSelectedNum_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Moves focus to button2 and back, so the editor loses focus and regains it. This
                // finishes the pending edit while the cursor stays in the selector.
                button2.Focus();
                eSelectedNum.Focus();               
            }
        }

        private void eSelectedNum_SelectedIndexChanged(object sender, RoutedEventArgs e)
        {
            button2.Focus();
            eSelectedNum.Focus();
        }

        private void eSelectedNum_Validate(object sender, DevExpress.Xpf.Editors.ValidationEventArgs e)
        {
            if (DataSource == null)
                return;
            if (e.Value != null)
            {
                int flag;
                string vln = Convert.ToString(e.Value);
                if (vln != null && vln != "" && Int32.TryParse(vln, out flag))
                {
                    // Accepts whole numbers from 2 to Count inclusive. With 5 goods, "3" passes,
                    // while "1", "6", an empty value and "abc" all fall through to the error
                    // message.
                    if (flag > 1 && flag < DataSource.Goodys.Count + 1)
                    {
                        e.IsValid = true;
                        return;
                    }

                }
            }
            e.ErrorContent = "Номер товара должен быть числовым и не может выходить за пределы от 2 до " + DataSource.Goodys.Count.ToString();
            e.IsValid = false;
        }

        public int GoodyIndex
        {
            get { return fGoodyIndex; }
            set 
            {
                // Only negative values are rejected here. The upper bound relies on the callers
                // and on validation, because DoLink reads Goodys[value - 1].
                if (value < 0)
                    throw (new Exception("Отрицательное значение номера товара"));
                fGoodyIndex = value;
                DoPropertyChange("GoodyIndex");
                DoLink();
            }
        }

        public int GoodyCount
        {
            get
            {
                if (fData == null)
                    return 0;
                return fData.Goodys.Count;
            }
        }
        /// <summary>
        /// Необходимо вызвать в момент удаления товара из списка, чтобы обновить ссылку на товар
        /// </summary>
        public void ReLink()
        {
            // A count of 1 means only the entry before the navigable range is left. The enclosing
            // tab is then closed by walking up the logical Parent chain to the MainWindow. If no
            // MainWindow is found, nothing happens.
            if (fData.Goodys.Count == 1)
            {
                System.Windows.FrameworkElement parent = this.Parent as System.Windows.FrameworkElement;
                while (parent != null)
                {
                    if (parent is MainWindow)
                    {
                        ((MainWindow)parent).Tabs.Items.Remove(((MainWindow)parent).Tabs.SelectedItem);
                        return;
                    }
                    parent = parent.Parent as System.Windows.FrameworkElement;
                }
            }
            else
            {
                GoodyIndex = 2;
            }          
        }
       protected void DoLink()
        {
            // The layer manager is passed on even when there is no entry to show.
            eGoods1.LayerManager = this.fLayerManager;
            if (fData.Goodys.Count > 1)
            {
                // Converts the 1-based index to a list position. For example, GoodyIndex 2 shows
                // Goodys[1].
                eGoods1.DataSource = fData.Goodys[fGoodyIndex - 1];
                GridG47.ItemsSource = (fData.Goodys[fGoodyIndex - 1].g47 as BrokerDataClasses.KDT.G47Kdt).ResultList;
                System.Windows.Data.Binding bn = new System.Windows.Data.Binding("PriceInformation");
                bn.Source = fData.Goodys[fGoodyIndex - 1];
                // Refreshes the entry's price information using its g34 code and its g33 value.
                fData.Goodys[fGoodyIndex - 1].PriceInformation.Select(fData.Goodys[fGoodyIndex - 1].g34.Code, fData.Goodys[fGoodyIndex - 1].g33);
                DataSource_HasDataChanged(null, null);
            }
        }

        void DataSource_HasDataChanged(object sender, EventArgs e)
        {
        }
        private async void button1_Click(object sender, RoutedEventArgs e)
        {
            // The new entry is created against this declaration and appended. The index is then
            // set to its 1-based position, so it is displayed at once. The Add also raises
            // ItemAdded, which refills the number list.
            BrokerDataClasses.KDT.KDTGoody good = new BrokerDataClasses.KDT.KDTGoody(fData);
            eGoods1.LayerManager = fLayerManager;
            fData.Goodys.Add(good);
            GoodyIndex = fData.Goodys.IndexOf(good) + 1;
            if (G47RecalcRouting.UseNewMechanism)
            {
                try
                {
                    // Errors from the asynchronous recalculation are logged and not rethrown, so
                    // SetAllChanged still runs after a failed recalculation.
                    await good.RecalcG47NewAsync(false);
                }
                catch (Exception ex)
                {
                    GTDService.Logger.GetLogger().LogException(ex);
                }
            }
            else
            {
                good.CalcG47Lines(true);
            }
            good.SetAllChanged();
        }
        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        protected void DoPropertyChange(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        #region Перемещение
        //Назад
        private void button2_Click(object sender, RoutedEventArgs e)
        {
            if (GoodyIndex > 2)
                GoodyIndex--;
        }
        //Вперед        
        private void button3_Click(object sender, RoutedEventArgs e)
        {
            if (GoodyIndex < GoodyCount)
                GoodyIndex++;
        }
        #endregion

        private void GridG47_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // A new G47 editor layer is opened only when the layer manager is not stepping back
            // and the active layer is not already a G47 editor. This avoids stacking a second one
            // on each focus change.
            if (!fLayerManager.DoBack)
            {
                FrameworkElement st = (FrameworkElement)Keyboard.FocusedElement;
                if (fLayerManager.ActiveLayer.GetType() != typeof(Broker.GTD.eG47))
                {
                    eG47 e47 = new eG47();
                    e47.DataSource = fData.Goodys[fGoodyIndex - 1].g47 as BrokerDataClasses.KDT.G47Kdt;
                    fLayerManager.AddLayer(70, 215, e47, GridG47);

                }
            }

        }

        private void button4_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show("Удалить дополнительное наименование?", "Внимание!", MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
            {
                // The old index is kept because RemoveAt and the later index assignment change
                // what fGoodyIndex refers to.
                int fGoodyIndex0 = this.fGoodyIndex;
                // The entry's ID is read before RemoveAt, while the index still points at the
                // entry being deleted.
                fData.DeleteListGoodys(fData.Goodys[fGoodyIndex - 1].ID);
                fData.Goodys.RemoveAt(GoodyIndex - 1);
                var mw = fLayerManager.Owner as MainWindow;
                if (fData.ListGoodys.Count == 0)
                {
                    DevExpress.Xpf.Core.DXTabItem dXTabItem = null;
                    foreach (DevExpress.Xpf.Core.DXTabItem dx in mw.Tabs.Items)
                        if (dx != null)
                            if (dx.Tag is MainWindow.PageInfo)
                                if (((MainWindow.PageInfo)dx.Tag).Type == MainWindow.PageInfo.PageType.KDTListGoodys)
                                {
                                    dXTabItem = dx;
                                    break;
                                }
                    if (dXTabItem != null)
                    {
                        // isLock stays set only while the tab is removed, and the finally block
                        // clears it even if removal throws.
                        mw.isLock = true;
                        try
                        {
                            mw.Tabs.Items.Remove(dXTabItem);
                        }
                        finally
                        {
                            mw.isLock = false;
                        }
                    }
                }
                // Same closing rule as ReLink. When one entry remains, the current tab of the
                // enclosing MainWindow is removed and the method returns without touching the
                // index.
                if (fData.Goodys.Count == 1)
                {
                    System.Windows.FrameworkElement parent = this.Parent as System.Windows.FrameworkElement;
                    while (parent != null)
                    {
                        if (parent is MainWindow)
                        {
                            ((MainWindow)parent).Tabs.Items.Remove(((MainWindow)parent).Tabs.SelectedItem);
                            return;
                        }
                        parent = parent.Parent as System.Windows.FrameworkElement;
                    }
                }
                // Steps back one place when possible, or otherwise stays at 2. For example,
                // deleting entry 3 of 4 shows entry 2, and deleting entry 2 of 4 shows the entry
                // that moved into place 2.
                if (fGoodyIndex0 > 2)
                    GoodyIndex = fGoodyIndex0 - 1;
                else
                if (fData.Goodys.Count > 1)
                    GoodyIndex = 2;
            }
        }
        /// <summary>
        /// Добавляет список из найденных
        /// </summary>
        private void bAddList_Click(object sender, RoutedEventArgs e)
        {
            if (fData.ListGoodys.Count > 0)
            {
                for (int i = 0; i < fData.ListGoodys.Count; i++)
                {
                    // Compares the current entry's g33 with every entry in ListGoodys and shows a
                    // prompt for each match.
                    if (fData.Goodys[GoodyIndex - 1].g33 == fData.ListGoodys[i].g33)
                    {
                        MessageBox.Show("Есть список для товара. Включить?", "Внимание!");
                    }
                }
            }
        }
    }
}
