/*
 * Edits one goods item of the data source at a time by passing it to the child editor tdGoods.
 * Items are addressed by a 1-based GoodyIndex that starts at 2 and that the buttons, validation
 * and number combo keep at 2 or above. It also adds and deletes items. It copies the G2/G8 blocks
 * between the current item, the document-level g2/g8 and every item that shares an MDP_PartNumber.
 * It opens layered editors through fLayerManager, which must be assigned before DataSource because
 * DoLink passes it on. GoodyIndex and GoodyCount reach the XAML through bindings refreshed by
 * PropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using BrokerDataClasses;
using BrokerDataClasses.Transit;
using Broker;
using Sector.Core;
using DevExpress;
using DevExpress.Xpf.Editors;
using Broker.Transit;

namespace Transit
{
    /// <summary>
    /// Interaction logic for TDGoods.xaml
    /// </summary>
    public partial class TDGoods : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// 1-based number of the shown item; DoLink reads Goodys[fGoodyIndex - 1], so it must stay
        /// within 1..Count.
        /// </summary>
        private int fGoodyIndex;
        private TD fData;
        public LayerManager fLayerManager;
        private RepoLibrary.PrintTemplate prTemplate;

        private const string ADDED_TEXT = " см. доп. №00 на 00 л.";
        private const string templateMain = "ТД основной лист";

        /// <summary>
        /// The template is fetched before InitializeComponent, and the bindings are made after it.
        /// eSelectedNum and lGoodyCount track this control's GoodyIndex and GoodyCount, which
        /// update only when DoPropertyChange raises their names.
        /// </summary>
        public TDGoods()
        {
            prTemplate = AppData.Report.GetTemplate(4);
            InitializeComponent();
            fGoodyIndex = 2;

            Binding bin;
            bin = new Binding("GoodyIndex");
            bin.Source = this;
            eSelectedNum.SetBinding(BaseEdit.EditValueProperty, bin);

            bin = new Binding("GoodyCount");
            bin.Source = this;
            lGoodyCount.SetBinding(Label.ContentProperty, bin);

            g2_1.PrintTemplate = prTemplate;
            g2_1.ComponentName = "G2";
            g2_1.AddedText = ADDED_TEXT;

            g8_1.PrintTemplate = prTemplate;
            g8_1.ComponentName = "G8";
            g8_1.AddedText = ADDED_TEXT;
        }

        /// <summary>
        /// Reassigning the same instance returns early, so the ListChanged handler is not attached
        /// twice to one list. With the default index of 2, DoLink needs at least two goods. canvas2
        /// and canvas8 are visible only when IsMDP returns true.
        /// </summary>
        public TD DataSource
        {
            get { return fData; }
            set
            {
                if (fData == value)
                    return;
                fData = value;
                fData.Goodys.ListChanged += new ListChangedEventHandler(Goodys_ListChanged);
                DoPropertyChange("GoodyCount");
                DoLink();
                FillComboGoodyNums();
                if (fData.IsMDP())
                {
                    canvas2.Visibility = Visibility.Visible;
                    canvas8.Visibility = Visibility.Visible;
                }
                else
                {
                    canvas2.Visibility = Visibility.Collapsed;
                    canvas8.Visibility = Visibility.Collapsed;
                }
            }
        }

        protected void DoLink()
        {
            tdGoods.LayerManager = fLayerManager;
            // E.g. GoodyIndex 3 passes Goodys[2] to the child editor.
            tdGoods.DataSource = fData.Goodys[fGoodyIndex - 1];
        }

        /// <summary>
        /// The count label is refreshed on every list change. The combo is rebuilt only on add or
        /// delete, since only those change the set of item numbers.
        /// </summary>
        private void Goodys_ListChanged(object sender, ListChangedEventArgs e)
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
                // Starts at 1 and adds i + 1, so Count 4 lists 2, 3, 4, and Count 1 lists nothing.
                for (int i = 1; i < DataSource.Goodys.Count; i++)
                {
                    eSelectedNum.Items.Add(i + 1);
                }
            }
        }

        public int GoodyIndex
        {
            // Only negative values are rejected here; 0 and values above Count are not checked.
            // The property-change notification is raised before DoLink shows the new item.
            set
            {
                if (fGoodyIndex == value)
                    return;
                if (value < 0)
                    throw new Exception("Отрицательное значение номера товара");

                fGoodyIndex = value;
                DoPropertyChange("GoodyIndex");
                DoLink();
            }

            get
            {
                return fGoodyIndex;
            }
        }

        public int GoodyCount
        {
            get
            {
                if (fData == null)
                    return 0;
                else
                    return fData.Goodys.Count;
            }
        }

        #region Event Handlers
        private void eSelectedNum_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Bouncing focus to button2 and back makes the editor leave and re-enter focus, as it
            // would when the user tabs away.
            if (e.Key == System.Windows.Input.Key.Return)
            {
                this.button2.Focus();
                this.eSelectedNum.Focus();
            }
        }

        private void eSelectedNum_SelectedIndexChanged(object sender, RoutedEventArgs e)
        {
            this.button2.Focus();
            this.eSelectedNum.Focus();
        }

        private void eSelectedNum_Validate(object sender, DevExpress.Xpf.Editors.ValidationEventArgs e)
        {
            if (DataSource == null)
                return;

            if (e.Value != null)
            {
                int l;
                string s = Convert.ToString(e.Value);
                // Accepts integers from 2 to Count; e.g. with 5 goods, 2 through 5 pass, while 1,
                // 6, empty or non-numeric input fail with the message below.
                if (s != null && s != "" && int.TryParse(s, out l) && l > 1 && l < DataSource.Goodys.Count + 1)
                {
                    e.IsValid = true;
                    return;
                }
            }
            e.ErrorContent = "Номер товара должен быть числовым и не может выходить за пределы от 2 до " + DataSource.Goodys.Count.ToString();
            e.IsValid = false;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// The new item takes the last item's MDP_PartNumber and is appended, which assumes the
        /// list is non-empty. Navigation then moves to it: with 3 goods, the new item sits at index
        /// 3, so GoodyIndex becomes 4. The Add itself raises ListChanged, which refreshes the count
        /// and the combo.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            TDGoody aNewGoody = new TDGoody(fData);
            aNewGoody.MDP_PartNumber = fData.Goodys[fData.Goodys.Count - 1].MDP_PartNumber;
            fData.Goodys.Add(aNewGoody);
            GoodyIndex = fData.Goodys.IndexOf(aNewGoody) + 1;
            // These notifications go to listeners of the data object; this control's own
            // GoodyCount is refreshed through ListChanged.
            fData.DoPropertyChanged("DocumentCount");
            fData.DoPropertyChanged("GoodyCount");
        }

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        protected void DoPropertyChange(string property)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }

        #endregion

        #region Event Handlers
        private void button2_Click(object sender, RoutedEventArgs e)
        {
            // Stops at 2, the lowest item number this control navigates to.
            if (GoodyIndex > 2)
                GoodyIndex--;
        }

        private void button3_Click(object sender, RoutedEventArgs e)
        {
            // Stops at GoodyCount, the last item.
            if (GoodyIndex < GoodyCount)
                GoodyIndex++;
        }

        private void button4_Click(object sender, RoutedEventArgs e)
        {
            // Deleting item 1 or the only item is refused.
            if (GoodyIndex != 1 && GoodyCount > 1)
            {
                if (MessageBox.Show(string.Format("Вы действительно хотите удалить товар №{0} ?", GoodyIndex), "Confirmation",
                        MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    // After RemoveAt, GoodyCount is already one less while GoodyIndex is
                    // unchanged. With 5 goods, deleting item 4 leaves index 4 equal to the count,
                    // so DoLink shows the item that shifted in. Deleting item 3 or item 5 sets
                    // GoodyIndex to 4, the last item.
                    fData.Goodys.RemoveAt(GoodyIndex - 1);
                    fData.g52_r2.DeleteGoodsNumber(GoodyIndex.ToString());
                    if (GoodyIndex == GoodyCount)
                        DoLink();
                    else
                        GoodyIndex = GoodyCount;
                    fData.DoPropertyChanged("DocumentCount");
                    fData.DoPropertyChanged("GoodyCount");
                }
                // Reached with a count of 1 only after a confirmed delete. It walks up the Parent
                // chain to the MainWindow and closes its selected tab.
                if (GoodyCount == 1)
                {
                    FrameworkElement p = this.Parent as FrameworkElement;
                    while (p != null)
                    {
                        if (p is MainWindow)
                        {
                            (p as MainWindow).Tabs.Items.Remove((p as MainWindow).Tabs.SelectedItem);
                            break;
                        }
                        p = p.Parent as FrameworkElement;
                    }
                }
            }

        }

        private void ClassKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
        }

        private void Hyperlink_senderClick(object sender, RoutedEventArgs e)
        {
            // A new eG2_2 layer opens only if the active layer is not already one. It is bound
            // two-way to the current item's G2 and anchored to g2_1, and focus moves to its
            // DefaultElement.
            if (fLayerManager.ActiveLayer.GetType() != typeof(eG2_2))
            {
                eG2_2 l = new eG2_2();
                Binding bin = new Binding("G2");
                bin.Source = tdGoods.DataSource;
                bin.Mode = BindingMode.TwoWay;
                l.SetBinding(eG2_2.DataSourceProperty, bin);
                fLayerManager.AddLayer(67, 41, l, g2_1);
                System.Windows.Input.FocusManager.SetFocusedElement(System.Windows.Input.FocusManager.GetFocusScope(l), l.DefaultElement);
            }
        }

        private void Hyperlink_Click_9(object sender, RoutedEventArgs e)
        {
            // Same as the G2 layer above, but for an eG8_2 bound to the current item's G8 and
            // anchored to g8_1.
            if (fLayerManager.ActiveLayer.GetType() != typeof(eG8_2))
            {
                eG8_2 l = new eG8_2();
                Binding bin = new Binding("G8");
                bin.Source = tdGoods.DataSource;
                bin.Mode = BindingMode.TwoWay;
                l.SetBinding(eG8_2.DataSourceProperty, bin);
                fLayerManager.AddLayer(67, 156, l, g8_1);
                System.Windows.Input.FocusManager.SetFocusedElement(System.Windows.Input.FocusManager.GetFocusScope(l), l.DefaultElement);
            }
        }

        private void Hyperlink_g2fromtdg2_OnClick(object sender, RoutedEventArgs e)
        {
            // Fills the current item's G2 from the document-level g2 via Assign.
            tdGoods.DataSource.G2.Assign(DataSource.g2);
        }

        private void Hyperlink_g2_copyToOther_OnClick(object sender, RoutedEventArgs e)
        {
            // A null or 0 selection counts as no lot chosen.
            var aMdpNumPart = g2CopyPartNum.EditValue == null ? 0 : (int)g2CopyPartNum.EditValue;
            if (aMdpNumPart == 0)
            {
                MessageBox.Show("Выберите номер партии.", "Внимание!", MessageBoxButton.OK,MessageBoxImage.Exclamation);
                return;
            }
            
            var aTd = DataSource;
            var aSearchItems = aTd.Goodys.Where(a => a.MDP_PartNumber == aMdpNumPart).ToList();
            if (aSearchItems.Count == 0)
            {
                MessageBox.Show(string.Format("Товары не найдены с номером партии {0}", aMdpNumPart), "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            // Every goods item with that lot number is overwritten with the current item's G2,
            // including the current item if it matches.
            foreach (var goody in aSearchItems)
            {
                goody.G2.Assign(tdGoods.DataSource.G2);
            }

            // The document-level g2 is also updated when the first goods item belongs to the
            // selected lot.
            if (aTd.Goodys[0].MDP_PartNumber == aMdpNumPart)
            {
                aTd.g2.Assign(tdGoods.DataSource.G2);
            }

            MessageBox.Show("Данные успешно скопированы.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        private void Hyperlink_g8fromtdg8_OnClick(object sender, RoutedEventArgs e)
        {
            tdGoods.DataSource.G8.Assign(DataSource.g8);
        }

        /// <summary>
        /// Same steps as the G2 copy above, applied to G8 and the document-level g8 using
        /// g8CopyPartNum.
        /// </summary>
        private void Hyperlink_g8_copyToOther_OnClick(object sender, RoutedEventArgs e)
        {
            var aMdpNumPart = g8CopyPartNum.EditValue == null ? 0 : (int)g8CopyPartNum.EditValue;
            if (aMdpNumPart == 0)
            {
                MessageBox.Show("Выберите номер партии.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            var aTd = DataSource;
            var aSearchItems = aTd.Goodys.Where(a => a.MDP_PartNumber == aMdpNumPart).ToList();
            if (aSearchItems.Count == 0)
            {
                MessageBox.Show(string.Format("Товары не найдены с номером партии {0}", aMdpNumPart), "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            foreach (var goody in aSearchItems)
            {
                goody.G8.Assign(tdGoods.DataSource.G8);
            }

            if (aTd.Goodys[0].MDP_PartNumber == aMdpNumPart)
            {
                aTd.g8.Assign(tdGoods.DataSource.G8);
            }

            MessageBox.Show("Данные успешно скопированы.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        private void g2CopyPartNum_PopupOpening(object sender, OpenPopupEventArgs e)
        {
            var aTd = DataSource;
            // The item source is reloaded on every popup opening, so the list reflects lot numbers
            // changed since the last opening.
            g2CopyPartNum.ItemsSource = aTd.MdpNumParts;
        }

        private void g8CopyPartNum_PopupOpening(object sender, OpenPopupEventArgs e)
        {
            var aTd = DataSource;
            g8CopyPartNum.ItemsSource = aTd.MdpNumParts;
        }

        #endregion
    }
}
