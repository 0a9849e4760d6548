/*
 * Shows one goods item of a declaration at a time and lets the user step between items, pick one
 * by number, add items, delete one or many, and edit the G47 lines. The 1-based GoodyIndex picks
 * the item, and setting it or DataSource calls DoLink, which passes that item to the eGoods1
 * editor and the G47 grid. GoodyIndex and GoodyCount are announced through PropertyChanged to the
 * number editor and count label bound in the constructor, and the Goodys ListChanged handler keeps
 * count and number list current. Navigation and validation keep the index at 2 or above, so the
 * first list item is never shown here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.ComponentModel;
using CommonLib;
using BrokerDataClasses;
using BrokerDataClasses.Service;
using BrokerDataClasses.Service.G47Recalc;
using DevExpress.Xpf.Grid;
using Sector.Core;

namespace Broker.GTD
{
    /// <summary>
    /// Interaction logic for GTDGoods.xaml
    /// </summary>
    public partial class GTDGoods : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Номер товара
        /// </summary>
        private int fGoodyIndex;

        /// <summary>
        /// Декларация
        /// </summary>
        private BrokerDataClasses.GTD fData;

        /// <summary>
        /// Менеджер слоёв
        /// </summary>
        protected LayerManager fLayerManager;

        /// <summary>
        /// Свойство получения и установки Менеджера слоёв
        /// </summary>
        public LayerManager LayerManager
        {
            get { return fLayerManager; }
            set
            {
                fLayerManager = value;

                // Moves canvasp1 out of canvasOsn into the layer manager's panel, tagged
                // "DisableEffect", and registers it for the panel's focus handling; it is removed
                // first because a WPF element can have only one parent panel.
                Canvas p1 = canvasp1;
                p1.Tag = "DisableEffect";
                this.canvasOsn.Children.Remove((p1));
                fLayerManager.Panel.Children.Add((p1));

                fLayerManager.AddPanelGotFocus(p1);
            }
        }

        /// <summary>
        /// Получает из слоев текущей формы, слой заданного типа
        /// </summary>
        /// <typeparam name="T">Тип объекта, который нужно извлечь</typeparam>
        /// <returns>Объект заданного типа</returns>
        public T GetActiveLayerOfType<T>() where T : System.Windows.UIElement
        {
            // Returns default (null) while no layer manager is set; otherwise the manager itself
            // finds the active layer of type T.
            LayerManager lm = LayerManager;
            if (lm == null)
            {
                return default(T);
            }

            return lm.GetActiveLayerOfType<T>();
        }

        public void UslPriceLst_ListChanged(object sender, ListChangedEventArgs e)
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Логика товаров
        /// </summary>
        public GTDGoods()
        {
            InitializeComponent();

            // Starts at 2 because navigation, the number list and validation never go below 2.
            this.fGoodyIndex = 2;

            // Both bindings use this control as source, so the DoPropertyChange calls for
            // "GoodyIndex" and "GoodyCount" are what refresh the number editor and the count
            // label.
            Binding bindIndex = new Binding("GoodyIndex");
            bindIndex.Source = this;
            this.eSelectedNum.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, bindIndex);

            Binding bindCount = new Binding("GoodyCount");
            bindCount.Source = this;
            this.lGoodyCount.SetBinding(Label.ContentProperty, bindCount);
        }

        public BrokerDataClasses.GTD DataSource
        {
            get
            {
                return this.fData;
            }

            set
            {
                // Reassigning the same declaration returns early, so ListChanged is not subscribed
                // twice.
                if (fData == value)
                {
                    return;
                }

                // The old declaration's list is unsubscribed first, so its later changes no longer
                // touch this control.
                if (fData != null)
                {
                    fData.Goodys.ListChanged -= new ListChangedEventHandler(Goodys_ListChanged);
                }

                this.fData = value;
                this.fData.Goodys.ListChanged += new ListChangedEventHandler(Goodys_ListChanged);
                
                // After the swap the count label, the shown item and the number list are
                // refreshed; DoLink reads Goodys[fGoodyIndex - 1], so with the index still at 2
                // the new list needs at least two items.
                DoPropertyChange("GoodyCount");
                DoLink();
                FillComboGoodyNums();
            }
        }

        private void Goodys_ListChanged(object sender, ListChangedEventArgs e)
        {
            // Any list change may alter the count, so the label is refreshed each time; the number
            // list is rebuilt only on add or delete, as other change types keep the count.
            DoPropertyChange("GoodyCount");
            if (e.ListChangedType == ListChangedType.ItemAdded || e.ListChangedType == ListChangedType.ItemDeleted)
            {
                FillComboGoodyNums();
            }
        }

        /// <summary>
        /// Заполнить значения в ComboBox
        /// </summary>
        private void FillComboGoodyNums()
        {
            if (DataSource != null)
            {
                eSelectedNum.Items.Clear();
                // Offers numbers 2 through Count: i starts at 1 and adds i + 1, so Count 4 gives
                // 2, 3 and 4, and Count 1 leaves the list empty.
                for (int i = 1; i < DataSource.Goodys.Count; i++)
                    eSelectedNum.Items.Add(i + 1);
            }
        }

        /// <summary>
        /// Номер информируемого (отображаемого) товара
        /// </summary>
        public int GoodyIndex
        {
            get
            {
                return this.fGoodyIndex;
            }

            set
            {
                // Only negative values throw; zero passes this check.
                if (value < 0) throw new Exception("Отрицательное значение номера товара");
                this.fGoodyIndex = value;
                DoPropertyChange("GoodyIndex");
                // Each set, even to the same number, raises GoodyIndex and shows the item again
                // through DoLink.
                DoLink();
            }
        }

        /// <summary>
        /// Количество товаров
        /// </summary>
        public int GoodyCount
        {
            get
            {
                // Reports 0 while no declaration is assigned.
                if (fData == null)
                {
                    return 0;
                }

                return fData.Goodys.Count;
            }
        }

        public void ReLink()
        {
            // With one item left, walks up the logical parents to the MainWindow and removes its
            // selected tab; otherwise shows item 2 again.
            if (fData.Goodys.Count == 1)
            {
                FrameworkElement prt = Parent as FrameworkElement;
                while (prt != null)
                {
                    if (prt is MainWindow)
                    {
                        ((MainWindow)prt).Tabs.Items.Remove(((MainWindow)prt).Tabs.SelectedItem);
                        break;
                    }
                    prt = prt.Parent as FrameworkElement;
                }
            }
            else
                this.GoodyIndex = 2;
        }

        /// <summary>
        /// Вытаскивает информацию о таком товаре из списка и выводит её на экран
        /// </summary>
        protected void DoLink()
        {
            ((CommonControls.eGoods)this.eGoods1).LayerManager = this.fLayerManager;
            ((CommonControls.eGoods)this.eGoods1).DataSource = this.fData.Goodys[this.fGoodyIndex - 1];

            // The G47 grid shows the g47 line list of the same item just passed to eGoods1.
            this.GridG47.ItemsSource = fData.Goodys[this.fGoodyIndex - 1].g47.List;

            Binding bind = new Binding("PriceInformation");
            bind.Source = fData.Goodys[this.fGoodyIndex - 1];

            // Price information of the shown item is selected by its g34 code and its g33 value
            // each time an item is linked.
            fData.Goodys[this.fGoodyIndex - 1].PriceInformation.Select(fData.Goodys[this.fGoodyIndex - 1].g34.Code, fData.Goodys[this.fGoodyIndex - 1].g33);
            DataSource_HasDataChanged(null, null);
        }

        private void DataSource_HasDataChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Добавляет товар в список товаров
        /// </summary>
        /// <param name="sender">объект, ппорадивший событие</param>
        /// <param name="e">аргументы события</param>
        private async void button1_Click(object sender, RoutedEventArgs e)
        {
            // The new item gets the declaration as its owner, is appended and made current at
            // once, so DoLink shows it before its G47 lines are computed.
            BrokerDataClasses.GTDGoody goody = new BrokerDataClasses.GTDGoody((SaveObject)fData);

            ((CommonControls.eGoods)this.eGoods1).LayerManager = this.fLayerManager;

            this.fData.Goodys.Add(goody);
            this.GoodyIndex = this.fData.Goodys.IndexOf(goody) + 1; // GoodyIndex должен быть равен количеству в списке
            // Duty.IsChanging stays true for the whole G47 calculation and is cleared in finally,
            // so it is reset even when the calculation throws.
            goody.g36.Duty.IsChanging = true;
            try
            {
                // The routing flag picks the async recalculation, whose exceptions are logged and
                // swallowed so the added item stays, or the synchronous CalcG47Lines.
                if (G47RecalcRouting.UseNewMechanism)
                {
                    try
                    {
                        await goody.RecalcG47NewAsync();
                    }
                    catch (Exception ex)
                    {
                        GTDService.Logger.GetLogger().LogException(ex);
                    }
                }
                else
                {
                    goody.CalcG47Lines();
                }
            }
            finally
            {
                goody.g36.Duty.IsChanging = false;
            }



            // With promotions allowed, a modal PromotionWindow owned by the layer manager's window
            // appears when the count reaches 20 and each further hundred up to 920, e.g. at 120
            // but not at 1020.
            if (fData.AllowShowPromotion)
            {
                if (fData.Goodys.Count == 20 || fData.Goodys.Count == 120
                    || fData.Goodys.Count == 220 || fData.Goodys.Count == 320
                    || fData.Goodys.Count == 420 || fData.Goodys.Count == 520
                    || fData.Goodys.Count == 620 || fData.Goodys.Count == 720
                    || fData.Goodys.Count == 820 || fData.Goodys.Count == 920)
                {
                    PromotionWindow promoWnd = new PromotionWindow();
                    promoWnd.Owner = fLayerManager.Owner as Window;
                    promoWnd.ShowDialog();
                }
            }
        }


        protected void DoPropertyChange(string property)
        {
            // Raises PropertyChanged only when a handler is attached; the constructor's bindings
            // are such handlers.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        /// <summary>
        /// Вернуться к предыдущему товару
        /// </summary>
        private void button2_Click(object sender, RoutedEventArgs e)
        {
            // Stops at 2, the lowest number shown here; after the move the layer opened last is
            // reopened for the new item.
            if (this.GoodyIndex > 2)
            {
                this.GoodyIndex--;

                OpenLastGraph();
            }
        }

        /// <summary>
        /// Перейти к следующему товару
        /// </summary>
        private void button3_Click(object sender, RoutedEventArgs e)
        {
            // Advances only while the index is below GoodyCount, since an index equal to the count
            // already shows the last item.
            if (this.GoodyIndex < this.GoodyCount)
            {
                this.GoodyIndex++;

                OpenLastGraph();
            }
        }

        public void GridG47_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Does nothing while the layer manager's DoBack flag is set.
            if (!fLayerManager.DoBack)
            {
                FrameworkElement fe = (FrameworkElement)System.Windows.Input.Keyboard.FocusedElement;

                // A new eG47 opens only when the active layer is not already one; its DataSource
                // is bound once to the current item's g47, so later index changes do not rebind
                // it, and it is added through AddLayer with GridG47 before focus goes to its
                // payment mode code field.
                if (fLayerManager.ActiveLayer.GetType() != typeof(eG47))
                {
                    eG47 eg47 = new eG47();
                    Binding bind = new Binding("g47");
                    bind.Source = this.DataSource.Goodys[this.fGoodyIndex - 1];
                    bind.Mode = BindingMode.OneTime;
                    eg47.SetBinding(eG47.DataSourceProperty, bind);

                    fLayerManager.AddLayer(70, 215, eg47, GridG47);

                    FocusManager.SetFocusedElement(FocusManager.GetFocusScope(eg47), eg47.ePaymentModeCode);
                }
            }
        }

        public void OpenHelp()
        {
            // The g47 instruction opens when focus is inside the G47 canvas or the first layer is
            // an eG47; any other help request goes to eGoods1.
            if (canvas47.IsKeyboardFocusWithin)
            {
                Helper.OpenInstruction(DataSource, "g47");
            }
            else
            {
                if (fLayerManager.GetFirstLayer() is eG47)
                {
                    Helper.OpenInstruction(DataSource, "g47");
                }
                else
                {
                    eGoods1.OpenHelp();
                }
            }
        }

        /// <summary>
        /// Обработчик нажатии на кнопку Удалить товар
        /// </summary>
        private void button4_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show("Удалить дополнительное наименование?", "Внимание!", MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
            {
                // The index from before deletion decides which item is shown afterwards.
                int oldIndex = fGoodyIndex;

                // The item's ID is read for DeleteListGoodys before the item is removed from
                // Goodys; after RemoveAt that position would hold another item or none.
                fData.DeleteListGoodys(fData.Goodys[fGoodyIndex - 1].ID);


                this.fData.Goodys.RemoveAt(GoodyIndex - 1);

                //Если больше не осталось ни одного дополниетльного наименования, то закрываем вкладку
                MainWindow mw = fLayerManager.Owner as MainWindow;
                // When no ListGoodys entries remain, the tab whose PageInfo type is ListGoodys is
                // removed with isLock set, and isLock is cleared again in finally.
                if (mw != null && fData.ListGoodys.Count == 0)
                {
                    // это вкладка заполнения дополнительных наименований.
                    DevExpress.Xpf.Core.DXTabItem delTabItem = null;
                    foreach (DevExpress.Xpf.Core.DXTabItem curTabItem in mw.Tabs.Items)
                        if (curTabItem != null && curTabItem.Tag is MainWindow.PageInfo &&
                            (curTabItem.Tag as MainWindow.PageInfo).Type == MainWindow.PageInfo.PageType.ListGoodys)
                        {
                            delTabItem = curTabItem;
                            break;
                        }

                    if (delTabItem != null)
                    {
                        mw.isLock = true;
                        try { mw.Tabs.Items.Remove(delTabItem); }
                        finally { mw.isLock = false; }
                    }
                }

                // ReLinkGTD runs only when the owner is a MainWindow.
                mw?.ReLinkGTD();
              
                // One remaining item closes the selected tab; deleting the last item moves to the
                // new last one (5 of 5 gives 4); otherwise the previous item is shown (3 of 5
                // gives 2), and deleting item 2 leaves the index at 2 without calling the setter.
                if (fData.Goodys.Count == 1)
                {
                    FrameworkElement prt = Parent as FrameworkElement;
                    while (prt != null)
                    {
                        if (prt is MainWindow)
                        {
                            ((MainWindow)prt).Tabs.Items.Remove(((MainWindow)prt).Tabs.SelectedItem);
                            break;
                        }
                        prt = prt.Parent as FrameworkElement;
                    }
                }
                else if (fData.Goodys.Count < GoodyIndex)
                {
                    GoodyIndex = fData.Goodys.Count;
                }
                else if (oldIndex > 2)
                {
                    GoodyIndex = oldIndex - 1;
                }
            }
        }

        private void eSelectedNum_KeyUp(object sender, KeyEventArgs e)
        {
            // On Enter, focus leaves the number editor for bPrior and comes straight back, so the
            // editor goes through a focus loss while the user stays in it.
            if (e.Key == System.Windows.Input.Key.Return)
            {
                this.bPrior.Focus();
                eSelectedNum.Focus();
            }
        }

        private void eSelectedNum_SelectedIndexChanged(object sender, RoutedEventArgs e)
        {
            // The same focus round trip follows a choice from the list.
            this.bPrior.Focus();
            eSelectedNum.Focus();
        }

        private void eSelectedNum_Validate(object sender, DevExpress.Xpf.Editors.ValidationEventArgs e)
        {
            // With no declaration the handler returns without touching IsValid.
            if (DataSource == null)
                return;

            if (e.Value != null)
            {
                int iTemp;
                string sGoodyIndex = Convert.ToString(e.Value);
                // Accepts only whole numbers from 2 to Count; "1", "0", text or Count + 1 fail,
                // and the error names the upper bound, e.g. 5 for five items.
                if (sGoodyIndex != null && sGoodyIndex != "" && Int32.TryParse(sGoodyIndex, out iTemp) &&
                    iTemp > 1 && iTemp <= DataSource.Goodys.Count)
                {
                    e.IsValid = true;
                    return;
                }
            }
            e.ErrorContent = "Номер товара должен быть числовым и не может выходить за пределы от 2 до " + DataSource.Goodys.Count;
            e.IsValid = false;
        }

        #region eG31

        /// <summary>
        /// These openers forward to eGoods1, the G31 ones with a fixed section number;
        /// OpenLastGraph chooses among them.
        /// </summary>
        public void OpenG31()
        {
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

        #endregion

        public void OpenLastGraph()
        {
            // Returns when there is no layer manager or no recorded last layer type name.
            if (fLayerManager == null || fLayerManager.LastLayerTypeName == null || fLayerManager.LastLayerTypeName == "")
                return;

            // Maps the full type name of the last layer to its opener; old and R2 variants of a
            // view share one opener, e.g. eExcise and eExcise_r2 both call OpenG31_4.
            string type = fLayerManager.LastLayerTypeName;
            if (type == "Broker.GTD.eG31")
            {
                OpenG31();
            }
            else if (type == "Broker.GTD.eAvtoGoodsGroupDescription"
                || type == "Broker.GTD.eGoodsGroupDescription"
                || type == "Broker.GTD.R2.G31Components.eGoodsGroupDescription_r2"
                || type == "Broker.GTD.R2.G31Components.eAvtoGoodsGroupDescription_r2")
            {
                OpenG31_1();
            }
            else if (type == "Broker.GTD.eGoodsPacking")
            {
                OpenG31_2();
            }
            else if (type == "Broker.GTD.GoodsPackInfo")
            {
                OpenG31_2_1();
            }
            else if (type == "Broker.GTD.eContainers")
            {
                OpenG31_3();
            }
            else if (type == "Broker.GTD.eExcise" || type == "Broker.GTD.R2.G31Components.Views.eExcise_r2")
            {
                OpenG31_4();
            }
            else if (type == "Broker.GTD.eGoodsItemDeliveryTerms2" || type == "Broker.GTD.eGoodsItemDeliveryTerms")
            {
                OpenG31_5();
            }
            else if (type == "Broker.GTD.eGoodsConditions" || type == "Broker.GTD.R2.G31Components.eGoodsConditions_r2")
            {
                OpenG31_6();
            }
            else if (type == "Broker.GTD.eG36")
            {
                OpenG36();
            }
            else if (type == "Broker.GTD.eG39")
            {
                OpenG39();
            }
            else if (type == "Broker.GTD.eG40" || type == "Broker.GTD.R2.G40Components.eG40_r2")
            {
                OpenG40();
            }
            else if (type == "Broker.GTD.eG43")
            {
                OpenG43();
            }
            else if (type == "Broker.GTD.eG44_" || type == "Broker.GTD.R2.G44Components.eG44_R2")
            {
                OpenG44();
            }
            else if (type == "Broker.GTD.eG47")
            {
                // The G47 editor is reopened through the focus handler, which never reads its
                // sender or args, so nulls are passed.
                this.GridG47_GotKeyboardFocus(null, null);
            }
        }

        private void button5_Click(object sender, RoutedEventArgs e)
        {
            if (fData is null)
            {
                return;
            }

            // The dialog gets the current item count and the kind "GTD"; nothing is deleted unless
            // it returns true.
            DeleteGoodsWindow dgw = new DeleteGoodsWindow(fData.Goodys.Count, "GTD");
            dgw.Owner = Window.GetWindow(this);
            if (dgw.ShowDialog() == true)
            {
                ProgressWindow pw = new ProgressWindow(false, "Идет удаление товаров...");

                try
                {
                    // deleteAll holds when the delete-selected choice is explicitly off, or on
                    // with no numbers chosen; a null IsChecked counts as selected mode.
                    bool deleteAll = dgw.rbDeleteSelected.IsChecked.HasValue
                        && (dgw.rbDeleteSelected.IsChecked == false || dgw.pagestocopy.Count <= 0);
                    if (!deleteAll)
                    {
                        // Chosen numbers are handled from highest to lowest so each removal leaves
                        // the smaller positions still to delete in place, e.g. [3, 5, 2] becomes
                        // [5, 3, 2].
                        dgw.pagestocopy.Sort();
                        dgw.pagestocopy.Reverse();
                    }

                    int i = 0;
                    // j is the 0-based position to remove: the last item for deleteAll, otherwise
                    // the first sorted number minus 1; parts is the progress share per removal, 25
                    // for four items in deleteAll.
                    int j = deleteAll ? fData.Goodys.Count - 1 : dgw.pagestocopy[i] - 1;
                    int goodsCount = fData.Goodys.Count;
                    double parts = deleteAll ? 100.0 / goodsCount : 100.0 / dgw.pagestocopy.Count;

                    ((SaveObject)this.fData).IsLoaded = false;

                    // IsLoaded was cleared just before the window shows and is set back in
                    // finally, so it returns to true even if a removal throws.
                    pw.Show();

                    while (true)
                    {
                        // Each step removes the list entry by ID and then the item at j, as in the
                        // single delete.
                        fData.DeleteListGoodys(fData.Goodys[j].ID);
                        this.fData.Goodys.RemoveAt(j);

                        i++;
                        // Selected mode ends once every chosen number is handled; deleteAll walks
                        // j down and stops before position 0, so with four items it removes 3, 2
                        // and 1 and keeps the first item.
                        if (!deleteAll && i >= dgw.pagestocopy.Count)
                        {
                            pw.DoProgressBar(100.0);
                            break;
                        }

                        if (deleteAll)
                        {
                            j--;
                        }
                        else
                        {
                            j = dgw.pagestocopy[i] - 1;
                        }

                        if (deleteAll && j < 1)
                        {
                            pw.DoProgressBar(100.0);
                            break;
                        }

                        // For deleteAll with four items, after removing position 3 j is 2 and
                        // progress is 25 * (4 - 2 - 2) = 0, then 25 after position 2; selected
                        // mode shows parts * i, e.g. 33.3 after one of three.
                        double pvalue = deleteAll ? parts * (goodsCount - j - 2) : parts * i;
                        pw.DoProgressBar(pvalue);
                    }
                }
                finally
                {
                    //Если больше не осталось ни одного дополниетльного наименования, то закрываем вкладку
                    MainWindow mw = fLayerManager.Owner as MainWindow;
                    // The tab cleanup and ReLinkGTD of the single delete run here in finally, so
                    // they happen even if the loop throws.
                    if (mw != null && fData.ListGoodys.Count == 0)
                    {
                        // это вкладка заполнения дополнительных наименований.
                        DevExpress.Xpf.Core.DXTabItem delTabItem = null;
                        foreach (DevExpress.Xpf.Core.DXTabItem curTabItem in mw.Tabs.Items)
                            if (curTabItem != null && curTabItem.Tag is MainWindow.PageInfo &&
                                (curTabItem.Tag as MainWindow.PageInfo).Type == MainWindow.PageInfo.PageType.ListGoodys)
                            {
                                delTabItem = curTabItem;
                                break;
                            }

                        if (delTabItem != null)
                        {
                            mw.isLock = true;
                            try { mw.Tabs.Items.Remove(delTabItem); }
                            finally { mw.isLock = false; }
                        }
                    }

                    (fLayerManager.Owner as MainWindow)?.ReLinkGTD();

                    pw.Close();
                    ((SaveObject)this.fData).IsLoaded = true;

                    // Runs once for the whole batch, after IsLoaded is true again.
                    fData.DoAfterMultipleGoodsRemoval();
                }
            }
        }
    }
}
