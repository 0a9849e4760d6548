/*
 * Dialog that lists a GTD's goods as a tree of checkboxes. Goods that are totals get child items
 * for the goods whose TotalGoodyID matches their ID. Ticking an item ticks all of its children.
 * Each ListChanged from the root list or a child list triggers CheckCount. It adds the selected
 * goods to the count already present and disables Add above 999. The caller reads DialogResult and
 * the IsSelected flags in GoodyList.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Broker
{
    /// <summary>
    /// Логика взаимодействия для SelectGoodyFromDT_win.xaml
    /// </summary>
    public partial class SelectGoodyFromDT_win : Window
    {
        private BrokerDataClasses.GTD _gtd;
        private int _existcountgoody;
        public SelectGoodyFromDT_win(BrokerDataClasses.GTD GTD, int existcountgoody)
        {
            _gtd = GTD;
            _existcountgoody = existcountgoody;
            InitializeComponent();

            GoodyList = new BindingList<GoodyItemTree>();
            // BindingList raises ListChanged when an item fires PropertyChanged, so each
            // IsSelected change reaches CheckCount.
            GoodyList.ListChanged +=CheckCount;
            foreach (var goody in _gtd.Goodys)
            {
                var item = new GoodyItemTree(goody, _gtd);
                // Child lists are subscribed too, so ticking a single child also recounts.
                if (item.GoodyList != null) item.GoodyList.ListChanged += CheckCount;
                GoodyList.Add(item);
            }

            trw_Goodys.ItemsSource = GoodyList;
        }

        private void CheckCount(object sender, ListChangedEventArgs e)
        {
            // A total good's own flag is not counted; only its selected children are, below.
            int c = GoodyList.Where((s) => !s.goody.IsTotalGoody && s.IsSelected).Count();

            int tot = GoodyList.Where(s => s.goody.IsTotalGoody).Sum((s) =>s.GoodyList.Count(d=>d.IsSelected));

            // For example, 990 existing goods, 5 plain goods and 6 children of a total give 1001.
            // That is above 999, so Add is disabled.
            int gcount = _existcountgoody+ c + tot;
            if (gcount > 999)
            {
                TextBlock_warningGoodyCount.Visibility = System.Windows.Visibility.Visible;
                Add_btn.IsEnabled = false;
                // The breakdown text is rewritten only when over the limit.
                Run_goodycount.Text = $"существующие товары:{_existcountgoody} + добавляемые: {c  + tot } = {gcount}";
                
            }
            else
            {
                TextBlock_warningGoodyCount.Visibility = System.Windows.Visibility.Hidden;
                Add_btn.IsEnabled = true;
            }
        }
        public BindingList<GoodyItemTree> GoodyList { get; set; }
        

        private void Hyperlink_SelectAll(object sender, RoutedEventArgs e)
        {
            foreach (var good in GoodyList)
            {
                // Each setter cascades to the item's children, so the whole tree is ticked.
                good.IsSelected = true;
            }
        }

        private void Hyperlink_CleearAll(object sender, RoutedEventArgs e)
        {
            foreach (var good in GoodyList)
            {
                good.IsSelected = false;
            }
        }

        private void Add_btn_OnClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();

        }

        private void Chancel_btn(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
    }

    /// <summary>
    /// One node in the tree. A total good builds its children in the constructor, and setting
    /// IsSelected pushes the value down to them.
    /// </summary>
    public class GoodyItemTree: INotifyPropertyChanged
    {
        internal BrokerDataClasses.GTDGoody goody;
        private bool _isSelected;

        public GoodyItemTree(BrokerDataClasses.GTDGoody goody,BrokerDataClasses.GTD _gtd)
        {
            this.goody = goody;
            this.Str = $"№{goody.GoodyNum}  гр33 - {goody.g33}";
            if (goody.IsTotalGoody)
            {
                GoodyList = new BindingList<GoodyItemTree>();
                
                // Children are built with the same constructor, so a child that is itself a total
                // gets its own children.
                foreach (var g in _gtd.ListGoodys.Where(s => s.TotalGoodyID == goody.ID))
                {
                    GoodyList.Add(new GoodyItemTree(g, _gtd));
                }
            }
        }
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                // The cascade goes only downward; unticking a child leaves its parent ticked.
                if (GoodyList?.Any()==true)
                {
                    foreach (var goodyItemTree in GoodyList)
                    {
                        goodyItemTree.IsSelected = value;
                    }
                }

                OnPropertyChanged("IsSelected");
            }
        }
        public string Str { get; set; }
        public BindingList<GoodyItemTree> GoodyList { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
