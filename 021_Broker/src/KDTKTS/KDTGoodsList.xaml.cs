/*
 * Shows the KDT-KTS list goods (ListGoodys) one at a time in the goods editor, with stepping,
 * picking from a combo and deleting. The combo works with labels, not numbers: GoodyIndexStr turns
 * the one-based GoodyIndex into a label made by Label, and turns a label back by searching all the
 * labels. Every GoodyIndex change notifies both properties and relinks the editor. ListChanged on
 * ListGoodys refreshes the count and relabels the combo, the subscription follows DataSource, and
 * deleting the last list item closes the sheet's tab.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BrokerDataClasses;
using DevExpress.Xpf.Editors;

namespace Broker.KDTKTS
{
    /// <summary>
    /// The KDT-KTS goods lists sheet: the list goods one at a time, as the KDT lists sheet (Broker.KDT.KDTGoodsList)
    /// shows the KDT's; the combo names a list goods item by its total item's number and its place in that list.
    /// </summary>
    public partial class KDTGoodsList : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// One-based place of the shown item in ListGoodys.
        /// </summary>
        int fGoodyIndex = 1;
        BrokerDataClasses.KDTKTS.KDTKTS fData;

        public KDTGoodsList()
        {
            InitializeComponent();
            // The combo is bound to the label string, so picking an entry goes through the
            // GoodyIndexStr setter.
            eSelectedNum.SetBinding(BaseEdit.EditValueProperty, new System.Windows.Data.Binding("GoodyIndexStr") { Source = this });
        }

        public LayerManager LayerManager { get; set; }

        public BrokerDataClasses.KDTKTS.KDTKTS DataSource
        {
            get { return fData; }
            set
            {
                if (fData == value)
                    return;
                // The handler is detached from the old document's list before the new list is
                // attached.
                if (fData != null)
                    fData.ListGoodys.ListChanged -= ListGoodys_ListChanged;
                fData = value;
                fData.ListGoodys.ListChanged += ListGoodys_ListChanged;
                // The combo is filled before DoLink; the position is kept from the previous
                // document and is not reset to 1.
                FillComboGoodyNums();
                DoLink();
            }
        }

        public int GoodyIndex
        {
            get { return fGoodyIndex; }
            set
            {
                // 0 passes this check; GoodyIndexStr then gives a blank label and DoLink shows
                // nothing new.
                if (value < 0)
                    throw new Exception("Отрицательное значение номера товара");
                fGoodyIndex = value;
                DoPropertyChange("GoodyIndex");
                DoPropertyChange("GoodyIndexStr");
                DoLink();
            }
        }

        /// <summary>
        /// The shown item as the combo names it: "total item's number. place in its list".
        /// </summary>
        public string GoodyIndexStr
        {
            // With no document or a position outside 1..Count, the label is a single space.
            get { return fData == null || fGoodyIndex < 1 || fGoodyIndex > fData.ListGoodys.Count ? " " : Label(fGoodyIndex - 1); }
            set
            {
                // This searches every label, and each Label call scans the list again. If no label
                // matches, GoodyIndex stays as it was.
                for (int i = 0; i < fData.ListGoodys.Count; i++)
                    if (Label(i) == value)
                    {
                        GoodyIndex = i + 1;
                        return;
                    }
            }
        }

        public int GoodyCount
        {
            get { return fData == null ? 0 : fData.ListGoodys.Count; }
        }

        /// <summary>
        /// Called when list goods were removed: with none left the tab closes, else the first is shown.
        /// </summary>
        public void ReLink()
        {
            // An empty list closes the tab; otherwise the combo is refilled and the first item is
            // shown.
            if (fData.ListGoodys.Count == 0)
            {
                CloseTab();
                return;
            }
            FillComboGoodyNums();
            GoodyIndex = 1;
        }

        private string Label(int index)
        {
            GTDGoody goody = fData.ListGoodys[index];
            // place counts the items up to and including this one that share its total item. If
            // the totals run A, B, A, A, index 3 gets place 3, and with A being goods number 2 the
            // label is "2. 3".
            int place = 0;
            for (int i = 0; i <= index; i++)
                if (fData.ListGoodys[i].TotalGoodyID == goody.TotalGoodyID)
                    place++;
            GTDGoody total = null;
            // All of Goodys is scanned and the last ID match wins; with no match, the number shows
            // as "?".
            foreach (GTDGoody g in fData.Goodys)
                if (g.ID == goody.TotalGoodyID)
                    total = g;
            return (total != null ? total.GoodyNum.ToString() : "?") + ". " + place;
        }

        private void ListGoodys_ListChanged(object sender, ListChangedEventArgs e)
        {
            DoPropertyChange("GoodyCount");
            // Labels depend on the list's order, so adds and deletes relabel the whole combo.
            if (e.ListChangedType == ListChangedType.ItemAdded || e.ListChangedType == ListChangedType.ItemDeleted)
                FillComboGoodyNums();
        }

        private void FillComboGoodyNums()
        {
            if (fData == null)
                return;
            eSelectedNum.Items.Clear();
            for (int i = 0; i < fData.ListGoodys.Count; i++)
                eSelectedNum.Items.Add(Label(i));
        }

        protected void DoLink()
        {
            eGoods1.LayerManager = LayerManager;
            // The valid range is 1..Count. Unlike the goods sheet, no box 47 grid is linked here.
            if (fData == null || fGoodyIndex < 1 || fGoodyIndex > fData.ListGoodys.Count)
                return;
            eGoods1.DataSource = fData.ListGoodys[fGoodyIndex - 1];
        }

        private void eSelectedNum_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Moving the focus away and back makes the combo end its edit and push the label
                // through the binding.
                bPrior.Focus();
                eSelectedNum.Focus();
            }
        }

        private void eSelectedNum_SelectedIndexChanged(object sender, RoutedEventArgs e)
        {
            bPrior.Focus();
            eSelectedNum.Focus();
        }

        private void bPrior_Click(object sender, RoutedEventArgs e)
        {
            // 1 is the lowest place here, unlike 2 on the goods sheet.
            if (GoodyIndex > 1)
                GoodyIndex--;
        }

        private void bNext_Click(object sender, RoutedEventArgs e)
        {
            if (GoodyIndex < GoodyCount)
                GoodyIndex++;
        }

        /// <summary>
        /// The shown item leaves its list; its total item's sums are recounted.
        /// </summary>
        private void bDelete_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show("Удалить товар из списка?", "Внимание!", MessageBoxButton.OKCancel, MessageBoxImage.Question) != MessageBoxResult.OK)
                return;
            // The item is held so its TotalGoodyID can still be used after removal; the recount
            // runs after it is gone.
            GTDGoody goody = fData.ListGoodys[fGoodyIndex - 1];
            fData.ListGoodys.Remove(goody);
            fData.CalcSumListGoodys(goody.TotalGoodyID);
            if (fData.ListGoodys.Count == 0)
            {
                CloseTab();
                return;
            }
            // Min keeps the same place or moves to the new last one: deleting item 3 of 3 shows 2,
            // and deleting item 2 of 3 shows the former third at 2.
            GoodyIndex = Math.Min(fGoodyIndex, fData.ListGoodys.Count);
        }

        private void CloseTab()
        {
            // The same walk up the Parent chain as on the goods sheet removes the main window's
            // selected tab.
            FrameworkElement parent = Parent as FrameworkElement;
            while (parent != null)
            {
                if (parent is MainWindow window)
                {
                    window.Tabs.Items.Remove(window.Tabs.SelectedItem);
                    return;
                }
                parent = parent.Parent as FrameworkElement;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void DoPropertyChange(string property)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
        }
    }
}
