/*
 * A WPF user control that shows the goods in a KDT's ListGoodys one at a time and lets the user
 * pick one, step through them, add one, delete one or move one back to the main Goodys collection.
 * A 1-based GoodyIndex holds the selection. Its setter raises change notifications and calls
 * DoLink, which hands the selected goody to the eGoods1 editor and refreshes its price
 * information. FillComboGoodyNums builds _numTOinx, which gives each listed goody a "total number.
 * ordinal" label and sorts the entries; the combo, the GoodyIndexStr binding and the Next/Prior
 * buttons all follow that sorted order rather than list order. When no listed goody remains, the
 * control closes the selected tab of its MainWindow.
 */
using Broker.GTD;
using BrokerDataClasses;
using BrokerDataClasses.KDT;
using Sector.Core;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Broker.KDT
{
    public partial class KDTGoodsList : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Position of the shown goody in fData.ListGoodys counted from 1, so every use subtracts
        /// one; the constructor starts it at 1.
        /// </summary>
        int fGoodyIndex;
        BrokerDataClasses.KDT.KDT fData;
        /// <summary>
        /// One entry per listed goody, sorted by Fin: Index is the 0-based list position and Gnum
        /// is the label shown in eSelectedNum. FillComboGoodyNums rebuilds it, and it is null until
        /// a DataSource is set.
        /// </summary>
        GnumToIndex[] _numTOinx;
        protected LayerManager fLayerManager;

        public KDTGoodsList()
        {
            InitializeComponent();
            fGoodyIndex = 1;
            // Binds the combo's edit value to GoodyIndexStr on this control, so choosing a label
            // goes through that setter into GoodyIndex, and a GoodyIndexStr notification refreshes
            // the shown label.
            eSelectedNum.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, new System.Windows.Data.Binding("GoodyIndexStr") { Source = this });
        }

        public LayerManager LayerManager
        {
            get { return fLayerManager; }
            set
            {
                fLayerManager = value;
            }
        }

        public BrokerDataClasses.KDT.KDT DataSource
        {
            get { return fData; }
            set
            {
                // Returns early for the same instance, so the ListChanged handler is not
                // subscribed a second time for it.
                if (fData == value) return;

                fData = value;
                fData.ListGoodys.ListChanged += Goodys_ListChanged;
                // The order matters: DoLink reads fGoodyIndex (1 after construction) and indexes
                // ListGoodys, so the list needs at least one goody here; the combo is filled
                // afterwards.
                DoPropertyChange("GoodyCount");
                DoLink();
                FillComboGoodyNums();
            }
        }

        void Goodys_ListChanged(object sender, ListChangedEventArgs e)
        {
            DoPropertyChange("GoodyCount");
            // Any list change can alter GoodyCount, but labels only change when items are added or
            // removed, so only those two cases rebuild the combo.
            if (e.ListChangedType == ListChangedType.ItemAdded || e.ListChangedType == ListChangedType.ItemDeleted)
            {
                FillComboGoodyNums();
            }
        }

        void FillComboGoodyNums()
        {
            if (DataSource != null)
            {
                int ns = DataSource.ListGoodys.Count;
                _numTOinx = new GnumToIndex[ns];
                eSelectedNum.Items.Clear();
                // Collects the total goodies of Goodys, ordered by GoodyNum, as id/number pairs;
                // the i member of each pair counts the listed goodies matched to it so far.
                totGoodis_num_id[] totGN = (from d in (from s in DataSource.Goodys where s.IsTotalGoody select s).OrderBy(s => s.GoodyNum)
                                            select new totGoodis_num_id()
                                            {
                                                id = d.ID,
                                                num = d.GoodyNum
                                            }).ToArray();
                for (int i = 0; i < ns; i++)
                {
                    GTDGoody g = DataSource.ListGoodys[i];
                    _numTOinx[i].Index = i;
                    // Each listed goody is matched to its total goody by TotalGoodyID, and the
                    // shared counter gives it an ordinal within that group, so two goodies under
                    // total number 5 get labels "5. k" and "5. k+1" in list order. An entry with
                    // no matching total keeps its default Gnum and Fin.
                    var gTG = totGN.FirstOrDefault(s => s.id == g.TotalGoodyID);
                    if (gTG != null)
                    {
                        gTG.i++;
                        _numTOinx[i].Gnum = gTG.num.ToString(CultureInfo.InvariantCulture) + ". " + gTG.i.ToString();
                        _numTOinx[i].Fin = gTG.num + gTG.i / 100000;
                    }
                }
                // Sorting by Fin orders the entries by total number; the combo items are the Gnum
                // strings in that order, and selecting the first can move GoodyIndex through the
                // binding.
                _numTOinx = _numTOinx.OrderBy(s => s.Fin).ToArray();
                eSelectedNum.ItemsSource = _numTOinx.Select(s => s.Gnum).ToArray();
                eSelectedNum.SelectedIndex = 0;
            }
        }

        private void eSelectedNum_KeyUp(object sender, KeyEventArgs e)
        {
            // Return here and a selection change below both move focus to bPrior and back, so the
            // editor loses focus and any commit tied to losing focus runs.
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
            get
            {
                return fGoodyIndex;
            }
            set
            {
                // Only negative values are rejected; each accepted value raises both the
                // GoodyIndex and GoodyIndexStr notifications and relinks the editor, even when the
                // value is unchanged.
                if (value < 0)
                {
                    throw new Exception("Отрицательное значение номера товара");
                }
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
                // Looks up the entry for the current 0-based position; before the combo has been
                // filled a single space is returned.
                if (_numTOinx != null)
                    return (_numTOinx.FirstOrDefault(s => s.Index == (fGoodyIndex - 1)).Gnum);
                else return " ";
            }
            set
            {
                // Maps a chosen label back to its list position plus one; assigning through
                // GoodyIndex makes the editor relink.
                GoodyIndex = _numTOinx.FirstOrDefault(s => s.Gnum == value).Index + 1;
            }
        }

        public int GoodyCount
        {
            get
            {
                if (fData == null) return 0;
                return fData.ListGoodys.Count;
            }
        }

        public void ReLink()
        {
            // With no listed goodies left, walks up the logical parents to MainWindow and removes
            // its currently selected tab; otherwise it shows the first goody again.
            if (fData.ListGoodys.Count == 0)
            {
                FrameworkElement parent = this.Parent as FrameworkElement;
                while (parent != null)
                {
                    if (parent is MainWindow)
                    {
                        ((MainWindow)parent).Tabs.Items.Remove(((MainWindow)parent).Tabs.SelectedItem);
                        break;
                    }
                    parent = parent.Parent as FrameworkElement;
                }
                return;
            }
            GoodyIndex = 1;

        }


        protected void DoLink()
        {
            // Sets the layer manager first, hands the current goody to eGoods1, and then selects
            // price information for that goody from its g34 code and g33 value.
            eGoods1.LayerManager = fLayerManager;
            eGoods1.DataSource = fData.ListGoodys[fGoodyIndex - 1];
            System.Windows.Data.Binding keyBinding = new System.Windows.Data.Binding("PriceInformation");
            keyBinding.Source = fData.ListGoodys[fGoodyIndex - 1];
            fData.ListGoodys[fGoodyIndex - 1].PriceInformation.Select(fData.ListGoodys[fGoodyIndex - 1].g34.Code, fData.ListGoodys[fGoodyIndex - 1].g33);
            DataSource_HasDataChanged(null, null);
        }


        void DataSource_HasDataChanged(object sender, EventArgs e)
        {
        }
        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected void DoPropertyChange(string property)
        {
            // Raises PropertyChanged only when a handler is subscribed.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        #endregion

        private void bAdd_Click(object sender, RoutedEventArgs e)
        {
            // The dialog is owned by the layer manager's owner window. On OK, the new goody takes
            // the chosen total goody's ID and copies its g36, g34, g33 and TnvedDopCode.
            var nid = new SelectTotalGoodyWindow(this.DataSource);
            nid.Owner = this.fLayerManager.Owner;
            if (nid.ShowDialog() == true)
            {
                KDTGoody g = new KDTGoody(this.fData);
                g.IsListGoodys = true;
                g.TotalGoodyID = nid.SelectedGoody.ID;
                g.g36.Assign(nid.SelectedGoody.g36);
                g.g34.Assign(nid.SelectedGoody.g34);
                try
                {
                    g.g33 = nid.SelectedGoody.g33;
                    g.TnvedDopCode = nid.SelectedGoody.TnvedDopCode;
                }
                finally
                {
                    // DontRecalc is cleared in finally, so it is reset even if one of the
                    // assignments throws.
                    g.DontRecalc = false;
                }

                eGoods1.LayerManager = fLayerManager;
                // Order: add the goody to ListGoodys, notify its total goody, make the new goody
                // current through its 1-based position, then recompute the list sums for that
                // total.
                this.fData.ListGoodys.Add(g);
                this.fData.DoChangeTotalGoody(g.TotalGoodyID);
                GoodyIndex = this.fData.ListGoodys.IndexOf(g) + 1;
                DataSource.CalcSumListGoodys(g.TotalGoodyID);
            }
        }

        private void bDelete_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show("Удалить дополнительное наименование?", "Внимание!", MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
            {
                // i keeps the position from before the removal. DoChangeTotalGoody runs while the
                // goody is still in the list; the goody is then removed and the sums for its total
                // are recomputed.
                int i = fGoodyIndex;
                var g = fData.ListGoodys[GoodyIndex - 1];
                fData.DoChangeTotalGoody(g.TotalGoodyID);
                this.fData.ListGoodys.RemoveAt(GoodyIndex - 1);
                DataSource.CalcSumListGoodys(g.TotalGoodyID);
                if (fData.ListGoodys.Count == 0)
                {
                    FrameworkElement parent = this.Parent as FrameworkElement;
                    while (parent != null)
                    {
                        if (parent is MainWindow)
                        {
                            ((MainWindow)parent).Tabs.Items.Remove(((MainWindow)parent).Tabs.SelectedItem);
                            break;
                        }
                        parent = parent.Parent as FrameworkElement;
                    }
                    return;

                }
                // Reselection with 4 goodies: deleting position 4 leaves a count of 3, which is
                // below 4, so position 3 is shown; deleting position 2 shows position 1; deleting
                // position 1 reaches the last branch and shows position 1.
                if (fData.ListGoodys.Count < GoodyIndex)
                {
                    GoodyIndex = fData.ListGoodys.Count;
                    return;
                }
                if (i > 1)
                {
                    GoodyIndex = i - 1;
                    return;
                }
                if (fData.ListGoodys.Count > 0)
                {
                    GoodyIndex = 1;
                    return;
                }


            }
        }

        private void bNext_Click(object sender, RoutedEventArgs e)
        {
            // Steps in the sorted label order of _numTOinx, not list order: it finds the current
            // entry and shows the one after it, and on the last entry the loop ends with no
            // change.
            for (int i = 0; i < _numTOinx.Length - 1; i++)
            {
                if (_numTOinx[i].Index == fGoodyIndex - 1)
                {
                    GoodyIndex = _numTOinx[i + 1].Index + 1;
                    break;
                }
            }
        }

        private void bPrior_Click(object sender, RoutedEventArgs e)
        {
            // Mirror of bNext_Click that starts at the second entry, so the first entry has no
            // predecessor and nothing changes.
            for (int i = 1; i < _numTOinx.Length; i++)
            {
                if (_numTOinx[i].Index == fGoodyIndex - 1)
                {
                    GoodyIndex = _numTOinx[i - 1].Index + 1;
                    break;
                }
            }
        }

        public void OpenHelp()
        {
        }

        public void OutList()
        {
        }

        private void bDelList_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show("Вывести дополнительное наименование из списка?", "Внимание!", MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
            {
                int i = fGoodyIndex;
                // Adds the current goody back to fData.Goodys before taking it out of ListGoodys.
                // The remaining steps match bDelete_Click, except that the final fallback sets
                // position 1 without checking the count.
                this.fData.Goodys.Add(fData.ListGoodys[i - 1]);
                var g = fData.ListGoodys[GoodyIndex - 1];
                fData.DoChangeTotalGoody(g.TotalGoodyID);
                this.fData.ListGoodys.RemoveAt(GoodyIndex - 1);
                DataSource.CalcSumListGoodys(g.TotalGoodyID);
                if (fData.ListGoodys.Count == 0)
                {
                    FrameworkElement parent = this.Parent as FrameworkElement;
                    while (parent != null)
                    {
                        if (parent is MainWindow)
                        {
                            ((MainWindow)parent).Tabs.Items.Remove(((MainWindow)parent).Tabs.SelectedItem);
                            break;
                        }
                        parent = parent.Parent as FrameworkElement;
                    }
                    return;

                }
                if (fData.ListGoodys.Count < GoodyIndex)
                {
                    GoodyIndex = fData.ListGoodys.Count;
                    return;
                }
                if (i > 1)
                {
                    GoodyIndex = i - 1;
                    return;
                }
                GoodyIndex = 1;
            }
        }
    }
}
