/*
 * Shows one KDT-KTS goods item at a time, from number 2 on, and lets the user step through, pick
 * by number, add and delete items. GoodyIndex is the only position: setting it notifies the bound
 * number editor and calls DoLink, which puts that item into the goods editor and its box 47 lines
 * into GridG47. The Goodys list's ListChanged event keeps the count label and the number combo
 * current, and the subscription moves along with DataSource. When deleting leaves only item 1, the
 * sheet's tab is removed from the main window.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BrokerDataClasses;
using BrokerDataClasses.KDTKTS;
using BrokerDataClasses.Service;
using BrokerDataClasses.Service.G47Recalc;
using DevExpress.Xpf.Editors;

namespace Broker.KDTKTS
{
    /// <summary>
    /// The KDT-KTS goods sheet (КДТ/КТС-2): the goods from number 2 on, one at a time, with their box 47; as the KDT
    /// goods sheet (Broker.KDT.KDTGoods) shows the KDT's.
    /// </summary>
    public partial class KDTGoods : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// One-based number of the shown goods item; item 1 is on the main sheet, so numbers run from 2.
        /// </summary>
        int fGoodyIndex = 2;
        BrokerDataClasses.KDTKTS.KDTKTS fData;

        public KDTGoods()
        {
            InitializeComponent();
            // Both bindings use this control as their source, so they update through
            // PropertyChanged raised by DoPropertyChange.
            eSelectedNum.SetBinding(BaseEdit.EditValueProperty, new System.Windows.Data.Binding("GoodyIndex") { Source = this });
            lGoodyCount.SetBinding(ContentProperty, new System.Windows.Data.Binding("GoodyCount") { Source = this });
        }

        public LayerManager LayerManager { get; set; }

        public BrokerDataClasses.KDTKTS.KDTKTS DataSource
        {
            get { return fData; }
            set
            {
                if (fData == value)
                    return;
                // The handler is detached from the previous document's list, so that list's
                // changes no longer refresh this sheet.
                if (fData != null)
                    fData.Goodys.ListChanged -= Goodys_ListChanged;
                fData = value;
                fData.Goodys.ListChanged += Goodys_ListChanged;
                DoPropertyChange("GoodyCount");
                // fGoodyIndex is not reset for a new document; if it is above the new count,
                // DoLink leaves the editor as it was.
                DoLink();
                FillComboGoodyNums();
            }
        }

        public int GoodyIndex
        {
            get { return fGoodyIndex; }
            set
            {
                // Values 0 and 1 pass this check, but DoLink then shows nothing new for them.
                if (value < 0)
                    throw new Exception("Отрицательное значение номера товара");
                fGoodyIndex = value;
                DoPropertyChange("GoodyIndex");
                DoLink();
            }
        }

        public int GoodyCount
        {
            get { return fData == null ? 0 : fData.Goodys.Count; }
        }

        /// <summary>
        /// Called when goods were removed: with only item 1 left the tab closes, else number 2 is shown.
        /// </summary>
        public void ReLink()
        {
            // A count of 1 means only the main sheet's item is left, so this sheet has nothing to
            // show.
            if (fData.Goodys.Count == 1)
            {
                CloseTab();
                return;
            }
            GoodyIndex = 2;
        }

        private void Goodys_ListChanged(object sender, ListChangedEventArgs e)
        {
            DoPropertyChange("GoodyCount");
            // Only adds and deletes change the range of numbers, so other changes refresh just the
            // count.
            if (e.ListChangedType == ListChangedType.ItemAdded || e.ListChangedType == ListChangedType.ItemDeleted)
                FillComboGoodyNums();
        }

        private void FillComboGoodyNums()
        {
            if (fData == null)
                return;
            eSelectedNum.Items.Clear();
            // The combo lists numbers 2 to Count; with 4 goods it holds 2, 3 and 4, and with 1 it
            // is empty.
            for (int i = 2; i <= fData.Goodys.Count; i++)
                eSelectedNum.Items.Add(i);
        }

        protected void DoLink()
        {
            eGoods1.LayerManager = LayerManager;
            // The number is one-based, so number 3 maps to Goodys[2]; numbers outside 2..Count
            // leave the editor unchanged.
            if (fData == null || fData.Goodys.Count < 2 || fGoodyIndex < 2 || fGoodyIndex > fData.Goodys.Count)
                return;
            GTDGoody goody = fData.Goodys[fGoodyIndex - 1];
            eGoods1.DataSource = goody;
            G47KDTKTS g47 = goody.g47 as G47KDTKTS;
            GridG47.ItemsSource = g47 != null ? g47.ResultList : null;
        }

        private void eSelectedNum_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Moving the focus away and back ends the edit, so the number goes through validation and the binding.
                bPrior.Focus();
                eSelectedNum.Focus();
            }
        }

        private void eSelectedNum_SelectedIndexChanged(object sender, RoutedEventArgs e)
        {
            bPrior.Focus();
            eSelectedNum.Focus();
        }

        private void eSelectedNum_Validate(object sender, ValidationEventArgs e)
        {
            if (fData == null)
                return;
            int number;
            // The number must lie between 2 and Count; with 5 goods, "1", "6" and "abc" are
            // rejected. With no document, validation is skipped.
            if (e.Value != null && int.TryParse(Convert.ToString(e.Value), out number) && number > 1 && number <= fData.Goodys.Count)
                return;
            e.ErrorContent = "Номер товара должен быть числовым и не может выходить за пределы от 2 до " + fData.Goodys.Count;
            e.IsValid = false;
        }

        private async void bAdd_Click(object sender, RoutedEventArgs e)
        {
            KDTKTSGoody goody = new KDTKTSGoody(fData);
            fData.Goodys.Add(goody);
            // The new item is shown before its box 47 is recalculated; IndexOf + 1 turns its
            // position into its number.
            GoodyIndex = fData.Goodys.IndexOf(goody) + 1;
            // The routing flag chooses between the asynchronous recalculation and CalcG47Lines. A
            // failure of the asynchronous path is logged and not rethrown, so the new item stays
            // in the list.
            if (G47RecalcRouting.UseNewMechanism)
            {
                try
                {
                    await goody.RecalcG47NewAsync(false);
                }
                catch (Exception ex)
                {
                    GTDService.Logger.GetLogger().LogException(ex);
                }
            }
            else
                goody.CalcG47Lines(true);
            // NeedPrint is set even when the asynchronous recalculation failed.
            goody.NeedPrint = true;
        }

        private void bPrior_Click(object sender, RoutedEventArgs e)
        {
            // 2 is the lowest number here, because item 1 is on the main sheet.
            if (GoodyIndex > 2)
                GoodyIndex--;
        }

        private void bNext_Click(object sender, RoutedEventArgs e)
        {
            if (GoodyIndex < GoodyCount)
                GoodyIndex++;
        }

        private void bDelete_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show("Удалить дополнительное наименование?", "Внимание!", MessageBoxButton.OKCancel, MessageBoxImage.Question) != MessageBoxResult.OK)
                return;
            // The number is kept before removal; DeleteListGoodys gets the item's ID while the
            // item is still in Goodys.
            int index = fGoodyIndex;
            fData.DeleteListGoodys(fData.Goodys[index - 1].ID);
            fData.Goodys.RemoveAt(index - 1);
            if (fData.Goodys.Count == 1)
            {
                CloseTab();
                return;
            }
            // Deleting number 4 of 5 shows number 3; deleting number 2 shows the item that moved
            // up into place 2.
            GoodyIndex = index > 2 ? index - 1 : 2;
        }

        private void GridG47_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (LayerManager == null || LayerManager.DoBack || LayerManager.ActiveLayer.GetType() == typeof(eG47))
                return;
            eG47 editor = new eG47();
            // The same check as on the main sheet keeps a second eG47 from stacking; this opens
            // the box 47 of the shown item.
            editor.DataSource = fData.Goodys[fGoodyIndex - 1].g47 as G47KDTKTS;
            LayerManager.AddLayer((int)Canvas.GetLeft(canvas47) + 10, (int)Canvas.GetTop(canvas47) + 10, editor, GridG47);
        }

        /// <summary>
        /// Closes the main window's selected tab, the one of this sheet.
        /// </summary>
        private void CloseTab()
        {
            // This walks up the logical Parent chain to the MainWindow and removes its selected
            // tab. If no MainWindow is found, nothing is closed.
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
