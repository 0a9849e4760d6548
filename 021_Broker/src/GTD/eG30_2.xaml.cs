/*
 * Edits a G30_2 list of G30Item records as numbered DevExpress tabs. A single eG30Item frame is
 * shared by all tabs and is moved into whichever tab is selected. Setting DataSource rebuilds the
 * tabs and selects the first one. The add and delete buttons keep the tab collection and
 * DataSource.List in step, and ResetHeaderText renumbers the headers. The lockSelectionChanged
 * flag stops the selection handler from running while delete rearranges tabs. When the control is
 * unloaded, it asks the source to drop empty rows.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Core;
using Sector.Core;
using BrokerDataClasses;

namespace Broker.GTD
{
    /// <summary>
    /// Interaction logic for eG30_2.xaml
    /// </summary>
    public partial class eG30_2 : UserControl
    {
        #region Поля
        /// <summary>
        /// Registered in the static constructor with DataSourceChanged as its change callback, so
        /// each new value rebuilds the tab strip.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty;
        // Фрэйм для отрисовки данных
        private eG30Item fFrame;
        // Для блокирования вызова события DXTabs.OnSelectionChanged в момент редактирования
        private bool lockSelectionChanged;
        #endregion

        #region Конструктор
        /// <summary>
        /// The frame is created once and reused for every tab, and only the selected tab holds it
        /// as Content.
        /// </summary>
        public eG30_2()
        {
            InitializeComponent();
            // Создаем фрэйм
            fFrame = new eG30Item();
        }

        static eG30_2()
        {
            PropertyMetadata dependencyMetadata = new PropertyMetadata(new PropertyChangedCallback(DataSourceChanged));
            DataSourceProperty = DependencyProperty.Register("DataSource", typeof(G30_2), typeof(eG30_2), dependencyMetadata);
        }

        // Обработчик изменения DataSource
        private static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // A null value, or one that is not a G30_2, returns early and leaves the existing tabs
            // unchanged.
            G30_2 data = e.NewValue as G30_2;
            if (data == null)
                return;

            eG30_2 ctrl = sender as eG30_2;
            if (ctrl == null)
                return;

            // Если список событий пуст - создаем новую запись
            if (data.List.Count == 0)
            {
                // The new record shares the source's MainObject, so a freshly bound empty list
                // still shows one editable tab.
                G30Item item = new G30Item(data.MainObject);
                data.List.Add(item);
            }

            // Отрисовываем список событий
            ctrl.Tabs.Items.Clear();
            for (int i = 0; i < data.List.Count; i++)
            {
                DXTabItem item = new DXTabItem();
                // The tab keeps its G30Item in Tag, and the selection and delete handlers cast it
                // back from there.
                item.Tag = data.List[i];
                // Headers are 1-based positions, so the third record gets the header "3".
                item.Header = (i + 1).ToString();
                ctrl.Tabs.Items.Add(item);
            }

            ctrl.Tabs.SelectedIndex = 0;
            // The handler ignores its arguments, so it is called directly to put the frame into
            // the first tab even if setting SelectedIndex raised no event.
            ctrl.Tabs_SelectionChanged(null, null);
        }
        #endregion

        #region Работа с панелью закладок
        /// <summary>
        /// Restores the 1-based numbering after an insert or removal; for example, removing tab "2"
        /// of three turns the old "3" into "2".
        /// </summary>
        private void ResetHeaderText()
        {
            for (int i = 0; i < Tabs.Items.Count; i++)
            {
                ((DXTabItem)Tabs.Items[i]).Header = (i + 1).ToString();
            }
        }
        #endregion

        #region Свойства
        public G30_2 DataSource
        {
            get { return GetValue(DataSourceProperty) as G30_2; }
            set { SetValue(DataSourceProperty, value); }
        }
        #endregion

        #region Обработчики событий
        /// <summary>
        /// The tab is created without a header, and ResetHeaderText fills it in. Selecting the tab
        /// runs Tabs_SelectionChanged, which moves the frame into it.
        /// </summary>
        private void bAdd_Click(object sender, RoutedEventArgs e)
        {
            // Создаем событие
            G30Item item = new G30Item(DataSource.MainObject);
            DataSource.List.Add(item);

            // Добавляем элемент в список закладок
            DXTabItem tabItem = new DXTabItem();
            tabItem.Tag = item;
            Tabs.Items.Add(tabItem);
            Tabs.SelectedItem = tabItem;
            ResetHeaderText();
        }

        private void bDelete_Click(object sender, RoutedEventArgs e)
        {
            // Проверяем наличие вкладок
            DXTabItem tabItem = Tabs.SelectedItem as DXTabItem;
            if (tabItem == null)
            {
                MessageBox.Show("Нет вкладки для удаления!", "Внимание!",
                    MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            // The cast relies on every tab's Tag being a G30Item, as both DataSourceChanged and
            // bAdd_Click set it.
            G30Item item = (G30Item)tabItem.Tag;

            // Проверяем необходимость удаления
            MessageBoxResult res = MessageBox.Show("Вы действительно хотите удалить выбранную вкладку?",
                "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (res == MessageBoxResult.Yes)
            {
                // Блокируем обработчик событий - он будет вызван в процессе изменения вкладки
                lockSelectionChanged = true;

                // The finally block releases the lock even if removal throws, so later tab changes
                // still update the frame.
                try
                {
                    // Удаляем активное событие
                    for (int i = 0; i < Tabs.Items.Count; i++)
                    {
                        ((DXTabItem)Tabs.Items[i]).Content = null;
                    }

                    // Content is cleared on every tab first, so the shared frame is not the child
                    // of the tab being removed.
                    Tabs.Items.Remove(tabItem);
                    ResetHeaderText();
                    DataSource.List.Remove(item);

                    // Обновляем вкладку
                    if (DataSource.List.Count > 0)
                    {
                        // The last record is always shown after a delete, whatever tab was
                        // removed; deleting tab 1 of 3 shows the tab now labelled "2". Because the
                        // handler is locked, the frame is attached here by hand. When the list
                        // becomes empty, no tab gets content.
                        fFrame.DataSource = DataSource.List[DataSource.List.Count - 1];
                        ((DXTabItem)Tabs.Items[Tabs.Items.Count - 1]).Content = fFrame;
                        Tabs.SelectedItem = Tabs.Items[Tabs.Items.Count - 1];
                    }
                }
                finally
                {
                    // Освобождаем обработчик событий
                    lockSelectionChanged = false;
                }
            }
        }

        // Смена вкладки
        private void Tabs_SelectionChanged(object sender, TabControlSelectionChangedEventArgs e)
        {
            if (lockSelectionChanged)
                return;

            // Returns early when nothing is selected, for example after every tab has been
            // removed.
            DXTabItem tab = Tabs.SelectedItem as DXTabItem;
            if (tab == null)
                return;

            G30Item item = (G30Item)tab.Tag;
            fFrame.DataSource = item;
            // Удаляем активное событие
            for (int i = 0; i < Tabs.Items.Count; i++)
            {
                ((DXTabItem)Tabs.Items[i]).Content = null;
            }
            // The frame is first detached from every tab, because a WPF element can be the Content
            // of only one parent at a time.
            tab.Content = fFrame;
        }

        private void bDeleteAll_Click(object sender, RoutedEventArgs e)
        {
            // Clears both tabs and records after confirmation. No replacement record is added,
            // unlike DataSourceChanged.
            if (MessageBox.Show(
                "Вы действительно хотите удалить все записи?", "Внимание!",
                MessageBoxButton.YesNo, MessageBoxImage.Information
                ) != MessageBoxResult.Yes)
            {
                return;
            }

            for (int i = 0; i < Tabs.Items.Count; i++)
            {
                ((DXTabItem)Tabs.Items[i]).Content = null;
            }

            Tabs.Items.Clear();
            DataSource.List.Clear();
        }

        private void bFirst_Click(object sender, RoutedEventArgs e)
        {
            if (Tabs.Items.Count > 0)
            {
                Tabs.SelectedIndex = 0;
            }
        }

        private void bPrior_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing at index 0 or when no tab is selected (-1); otherwise the index change
            // runs Tabs_SelectionChanged.
            if (Tabs.SelectedIndex > 0)
            {
                Tabs.SelectedIndex--;
            }
        }

        private void bNext_Click(object sender, RoutedEventArgs e)
        {
            // With no tabs, Count - 1 is -1 and the test fails, so the index never moves past the
            // last tab.
            if (Tabs.SelectedIndex < Tabs.Items.Count - 1)
            {
                Tabs.SelectedIndex++;
            }
        }

        private void bLast_Click(object sender, RoutedEventArgs e)
        {
            if (Tabs.Items.Count > 0)
            {
                Tabs.SelectedIndex = Tabs.Items.Count - 1;
            }
        }

        /// <summary>
        /// Goes back to the previous layer using this control's Z-index. Tag must hold the
        /// LayerManager.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            (this.Tag as LayerManager).BackLayer(Panel.GetZIndex(this));
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Calls DeleteEmptyRows on the source each time the control leaves the visual tree.
            DataSource.DeleteEmptyRows();
        }

        private void Tabs_SelectionChanging(object sender, TabControlSelectionChangingEventArgs e)
        {

        }

        private void Tabs_GotKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {

        }
        #endregion

        private void bHelp_Click(object sender, RoutedEventArgs e)
        {
            // The help topic variant is 1 for export regimes and 2 for every other direction.
            Help.OpenHelp("GTD", "G30", DataSource.Regime.Direction == BrokerDataClasses.Direction.Export ? 1 : 2);
        }

        private void bInstruction_Click(object sender, RoutedEventArgs e)
        {
            Helper.OpenInstruction(this.DataSource, "g30");
        }
    }
}
