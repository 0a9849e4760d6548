/*
 * Shows the results of a form check (FLKResult items) in one grid, split across tabs by error
 * type, and lets the user jump from a result to the field it refers to. The constructor sorts the
 * incoming list once into three per-type BindingLists. Switching tabs only swaps the grid's
 * ItemsSource and moves the single grid control into the selected tab. Navigation goes through the
 * MainWindow property, which must be set before a jump is requested: it opens the needed page,
 * finds the field by name, focuses it and closes this window.
 */
namespace Broker
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using BrokerDataClasses;
    using DevExpress.Xpf.Core;
    using DevExpress.Xpf.Grid;

    /// <summary>
    ///  Окно с информацией о выполнении фльк
    /// </summary>
    public partial class FLKWindow : Window
    {
        /// <summary>
        ///  Данные
        /// </summary>
        private FLKResultList listAll;

        /// <summary>
        ///  Незаполненные графы
        /// </summary>
        private BindingList<FLKResult> listNotFiled;

        /// <summary>
        ///  Ошибки расчета
        /// </summary>
        private BindingList<FLKResult> listCalcErrors;

        /// <summary>
        ///  Прочие ошибки
        /// </summary>
        private BindingList<FLKResult> listOtherErrors;

        /// <summary>
        ///  Конструктор
        /// </summary>
        public FLKWindow(FLKResultList data)
        {
            // A null list is rejected before InitializeComponent runs, so no controls are created
            // for it.
            if (data == null)
            {
                throw new Exception("FLKWindow вызвал исключение: параметр data не может быть null");
            }

            InitializeComponent();

            this.listAll = data;
            this.listNotFiled = new BindingList<FLKResult>();
            this.listCalcErrors = new BindingList<FLKResult>();
            this.listOtherErrors = new BindingList<FLKResult>();
            

            // Each result goes into at most one category list. Results with any other ErrorType
            // appear only on the 'all' tab, which shows the original list.
            foreach (var item in data)
            {
                switch (item.ErrorType)
                {
                    case FLKErrorType.NotFiled:
                        this.listNotFiled.Add(item);
                        break;
                    case FLKErrorType.CalcError:
                        this.listCalcErrors.Add(item);
                        break;
                    case FLKErrorType.OtherError:
                        this.listOtherErrors.Add(item);
                        break;

                    default:
                        break;
                }
            }

            // The status combo shows each record's Name and stores its Status value, using the
            // three entries built by sprFLKStatus.
            this.comboStatus.DisplayMember = "Name";
            this.comboStatus.ValueMember = "Status";
            this.comboStatus.ItemsSource = new sprFLKStatus();
            // The grid starts on the full list, which matches what selecting the 'all' tab would
            // show.
            this.grid.ItemsSource = data;
        }

        /// <summary>
        ///  Контроллер
        /// </summary>
        public MainWindow MainWindow { get; set; }

        /// <summary>
        ///  обработчик выбора таба
        /// </summary>
        private void tabPages_SelectionChanged(object sender, TabControlSelectionChangedEventArgs e)
        {
            if (this.tabPages.SelectedItem == this.pageAll)
            {
                this.grid.ItemsSource = this.listAll;
            }
            else if (this.tabPages.SelectedItem == this.pageNotFiled)
            {
                this.grid.ItemsSource = this.listNotFiled;
            }
            else if (this.tabPages.SelectedItem == this.pageCalcError)
            {
                this.grid.ItemsSource = this.listCalcErrors;
            }
            else if (this.tabPages.SelectedItem == this.pageOtherErrors)
            {
                this.grid.ItemsSource = this.listOtherErrors;
            }

            // One grid instance serves every tab, and a WPF element can have only one parent. The
            // grid is therefore detached from every tab before it is placed in the newly selected
            // one.
            if (this.tabPages.SelectedItem is DXTabItem newItem)
            {
                foreach (DXTabItem item in this.tabPages.Items)
                {
                    item.Content = null;
                }

                newItem.Content = this.grid;
            }
        }

        /// <summary>
        /// закрыть
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// нажатие двойным по записи
        /// </summary>
        private void view_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.GotoGraph();
        }

        /// <summary>
        /// переход на вкладку с ошибкой
        /// </summary>
        private void GotoGraph()
        {
            // Nothing happens unless the focused grid row is an FLKResult. The window closes only
            // when both the target page and a named element on it are found.
            if (this.grid.GetFocusedRow() is FLKResult result)
            {
                FrameworkElement pageElement = this.GetPlaceLocation(result.PlaceLocation);

                // The result's GoodyIndex is copied to the goods page before the field lookup;
                // other page types do not use it.
                if (pageElement is GTD.GTDGoods goodyGrid)
                {
                    goodyGrid.GoodyIndex = result.GoodyIndex;
                }

                if (pageElement != null && pageElement.FindName(result.GraphName) is FrameworkElement element)
                {
                    element.Focus();
                    element.BringIntoView();
                    this.Close();
                }
            }
        }

        /// <summary>
        /// Получить таб
        /// </summary>
        private FrameworkElement GetPlaceLocation(PlaceLocation location)
        {
            // Opens the page for the location and returns the element in which to search for
            // fields. For GTDIndex this is the first GTDMain among the children of the Canvas
            // inside the tab's ScrollViewer; for GTDGoods it is the tab content itself. Any other
            // location, or a GTDIndex page with no GTDMain child, returns null, which GotoGraph
            // treats as having no target.
            DXTabItem tabItem;
            switch (location)
            {
                case PlaceLocation.GTDIndex:
                    this.MainWindow.OpenGTDMain();
                    tabItem = this.MainWindow.GetPage(MainWindow.PageInfo.PageType.GTDMain);
                    for (int i = 0; i < ((Canvas)((ScrollViewer)tabItem.Content).Content).Children.Count; i++)
                    {
                        if (((Canvas)((ScrollViewer)tabItem.Content).Content).Children[i] is GTDMain)
                        {
                            return ((Canvas)((ScrollViewer)tabItem.Content).Content).Children[i] as FrameworkElement;
                        }
                    }

                    break;
                case PlaceLocation.GTDGoods:
                    this.MainWindow.OpenGTDGoodys();
                    tabItem = this.MainWindow.GetPage(MainWindow.PageInfo.PageType.GTDGoodys);
                    return (FrameworkElement)tabItem.Content;
                default:
                    break;
            }

            return null;
        }

        private void bGotoGraph_Click(object sender, RoutedEventArgs e)
        {
            this.GotoGraph();
        }
    }

    public class sprFLKStatusRec
    {
        public FLKStatus Status { get; set; }
        public string Name { get; set; }
    }
    /// <summary>
    /// Lookup list for the status combo: Warning, Error and CrashError, each with the Russian
    /// caption shown to the user.
    /// </summary>
    public class sprFLKStatus : BindingList<sprFLKStatusRec>
    {
        public sprFLKStatus()
        {
            sprFLKStatusRec tip = new sprFLKStatusRec();
            tip.Status = FLKStatus.Warning;
            tip.Name = "Предупреждение";
            this.Add(tip);

            tip = new sprFLKStatusRec();
            tip.Status = FLKStatus.Error;
            tip.Name = "Ошибка";
            this.Add(tip);

            tip = new sprFLKStatusRec();
            tip.Status = FLKStatus.CrashError;
            tip.Name = "Критическая ошибка";
            this.Add(tip);
        }
    }
}
