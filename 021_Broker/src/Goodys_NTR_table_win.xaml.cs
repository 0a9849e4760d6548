/*
 * Shows the goods of a GTD, each with its KZNTM restriction options as checkboxes, and writes the
 * selected codes into each goody's RestrictionSign_lorlavio as a semicolon-joined string. The
 * constructor starts loading through the dispatcher: five goods first, then batches of three at
 * idle priority. The progress bar advances per item, and the closing flag stops pending batches.
 * In the flat list a checkbox enforces per-category exclusivity for one goody. The group view
 * merges goods whose category has the same code set and selection, so one click applies to every
 * goody in the group.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using BrokerDataClasses;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using Broker.CommonControls;
using Broker.Transit;

namespace Broker
{
    /// <summary>
    /// Логика взаимодействия для Goodys_NTR_table_win.xaml
    /// </summary>
    public partial class Goodys_NTR_table_win : Window
    {
        /// <summary>
        /// Set only when loading finishes; until then selection changes do not overwrite the goody
        /// number box.
        /// </summary>
        private bool isloaded = false;
        private int _count;

        private bool closing;

        private double _gstep;

        public BrokerDataClasses.GTD Gtd { get; set; }

        public BindingList<GoodyNTR> GoodyList { get; set; }

        public BindingList<GoodyNTRGroup> GrGoodyList { get; set; }

        public Goodys_NTR_table_win(BrokerDataClasses.GTD _gtd)
        {
            Gtd = _gtd;
            _count = Gtd?.Goodys.Count ?? 0;
            // Percent of the progress bar per goody, e.g. 20 goods give 5 per item. The division
            // runs before the zero check, but with no goods the constructor returns before the
            // value is used.
            _gstep = 100d / _count;
            
            if (_count == 0)
            {
                MessageBox.Show("Отсутствуют товары.");
                Close();
                return;
            }

            InitializeComponent();
            TextBlock_godyysCount.Text = _count.ToString("0");

            GoodyList = new BindingList<GoodyNTR>();
            GrGoodyList = new BindingList<GoodyNTRGroup>();
            ListBox_main.SetBinding(ListView.ItemsSourceProperty, new Binding("GoodyList") { Source = this, Mode = BindingMode.TwoWay });
            // Loading is queued rather than run here, so the window can appear before any GoodyNTR
            // is built.
            var d = Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Threading.ThreadStart(() => { GetPartGoodys_fast(5); }));
        }


        private bool _isGroupModeOn;

        public bool IsGroupModeOn
        {
            get
            {
                return _isGroupModeOn;
            }
            set
            {
                _isGroupModeOn = value;
                // Group mode hides the flat list and the stepper panel and shows the grouped list;
                // the group and ungroup links swap visibility.
                if (_isGroupModeOn)
                {
                    ListBox_main.Visibility = Visibility.Hidden;
                    ListBoxGroup_main.Visibility = Visibility.Visible;

                    TextBlock_groupClick.Visibility = Visibility.Hidden;
                    TextBlock_ungroupClick.Visibility = Visibility.Visible;

                    StackPanel_steper.Visibility = Visibility.Collapsed;
                }
                else
                {
                    StackPanel_steper.Visibility = Visibility.Visible;
                    ListBox_main.Visibility = Visibility.Visible;
                    ListBoxGroup_main.Visibility = Visibility.Hidden;

                    TextBlock_groupClick.Visibility = Visibility.Visible;
                    TextBlock_ungroupClick.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Loads the first t goods in one pass. If that covers all of them it finishes directly, so
        /// GetNTR is not called in that case.
        /// </summary>
        private void GetPartGoodys_fast(int t)
        {
            foreach (var g in Gtd.Goodys.Take(t))
            {
                var gn = new GoodyNTR(g);
                GoodyList.Add(gn);
                gn.GetData();
            }
            if (t < _count)
            {
                ProgressBar.Value = _gstep * t;
                // The remaining goods are loaded at ApplicationIdle priority so input and
                // rendering run between batches. With 20 goods the bar shows 25 here.
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new System.Threading.ThreadStart(() => { GetPartGoodys(t, 3); }));
                return;
            }
            Grid_loader.Visibility = Visibility.Collapsed;
            isloaded = true;
        }

        /// <summary>
        /// Loads goods v to v+t-1 and reschedules itself until v reaches the count. Skip/Take makes
        /// a short final batch safe.
        /// </summary>
        private void GetPartGoodys(int v, int t)
        {
            if (closing) return;
            foreach (var g in Gtd.Goodys.Skip(v).Take(t))
            {
                var gn = new GoodyNTR(g);
                GoodyList.Add(gn);
                gn.GetData();
            }
            v = v + t;
            if (v < _count)
            {
                // The last batch does not reach this line, so the bar is hidden rather than filled
                // to 100.
                ProgressBar.Value += _gstep * t;
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new System.Threading.ThreadStart(() => { GetPartGoodys( v,t); }));
                return;
            }
            GetNTR();
        }

        private void GetNTR()
        {
            Grid_loader.Visibility = Visibility.Collapsed;
            // With nothing selected SelectedIndex is -1, and removing the minus sign turns it into
            // "1".
            Box_gnum.Text = $"{ListBox_main?.SelectedIndex??1}".Replace("-", "") ;
            isloaded = true;
        }

        private void BaseEdit_OnEditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            // Handles checkboxes in the flat list, where Tag is the GoodyNTR and DataContext is
            // the clicked KZNTM.
            if (IsGroupModeOn) return;

            var _g = ((CheckEdit)e.Source).Tag as GoodyNTR;
            var item = ((CheckEdit)e.Source).DataContext as KZNTM;
            if (_g.isworking) return;
            // While isworking is set, nested calls for the same goody return early, so changing
            // other items' IsSelected below does not re-run this logic.
            _g.isworking = true;
            // Other options of the same goody in the clicked item's category.
            var l = _g.ListKZNTM?.Where(s => s != item && s.NTM_CAT == item.NTM_CAT).ToList();
            // A single-choice item clears every other option in its category, even when it is
            // being unchecked. A multi-choice item clears only the single-choice ones.
            if (!item.NTM_MUL)
            {
                l.ForEach(s => { s.IsSelected = false; });
            }
            else
            {
                l.ForEach(s =>
                {
                    if (s.NTM_CAT != item.NTM_CAT)
                    {
                        s.IsSelected = false;
                        return;
                    }

                    if (!s.NTM_MUL)
                    {
                        s.IsSelected = false;
                    }
                });
            }

            // The Any check is needed because Aggregate throws on an empty sequence. Codes are
            // joined in list order across all categories, e.g. "A;C".
            if (_g.ListKZNTM?.Any(d => d.IsSelected) == true)
            {
                _g.GtdGoody.RestrictionSign_lorlavio = _g.ListKZNTM?.Where(d => d.IsSelected).Select(d => d.NTM_code).Aggregate((d, n) => { return d + ";" + n; });
            }
            else
            {
                _g.GtdGoody.RestrictionSign_lorlavio = "";
            }
            _g.isworking = false;
        }

        /// <summary>
        /// Drops references from each GoodyNTR and the window, then forces a full collection.
        /// </summary>
        private void Goodys_NTR_table_win_OnClosed(object sender, EventArgs e)
        {
            if (GoodyList?.Any() == true)
                foreach (var g in GoodyList)
                {
                    g.GtdGoody = null;
                    g.ListKZNTM = null;
                }
            GoodyList.Clear();
            GoodyList = null;
            Gtd = null;
            GC.Collect(GC.MaxGeneration);
        }

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void ListBox_astana_OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // A wheel-up notch moves the selection one item back and a down notch one item
            // forward. Handled stops the list's own scrolling.
            bool up = e.Delta > 0;

            if ((ListBox_main.SelectedIndex < 1 & up)
                ||
                (ListBox_main.SelectedIndex > ListBox_main.Items.Count && !up)
            )
            {
                // At the first item, wheel-up returns without setting Handled, so the list scrolls
                // normally.
                return;
            }

            int step = 1;
            if (up)
                step = -1;

            ListBox_main.SelectedIndex += step;
            ListBox_main.ScrollIntoView(ListBox_main.SelectedItem);
            e.Handled = true;
        }

        private void Hyperlink_gotoGoody_OnClick(object sender, RoutedEventArgs e)
        {
            var numstr = Box_gnum.Text;
            int num = 0;

            // The number is 1-based and is checked against the GTD's goods count. A null Gtd makes
            // the last comparison false.
            if (string.IsNullOrEmpty(numstr) ||
                !Int32.TryParse(numstr, out num) ||
                num<1
                || num>Gtd?.Goodys.Count)
            {
                MessageBox.Show("Укажите корректный номер товара", "ошибка", MessageBoxButton.OK,MessageBoxImage.Hand);

                return;
            }

            ListBox_main.SelectedIndex = num - 1;
            ListBox_main.ScrollIntoView(ListBox_main.SelectedItem);
        }

        private void Box_gnum_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
                Hyperlink_gotoGoody_OnClick(sender, null);
        }

        private void Goodys_NTR_table_win_OnClosing(object sender, CancelEventArgs e)
        {
            // Read by GetPartGoodys so batches already queued on the dispatcher stop once the
            // window starts closing.
            closing = true;
        }

        private void ListBox_main_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (isloaded)
                Box_gnum.Text = $"{ListBox_main.SelectedIndex+1}".Replace("-", "");
        }

        /// <summary>
        /// Builds groups per goody and category. The key is the sorted code list plus the sorted
        /// selected codes, so a goody appears once for each of its categories.
        /// </summary>
        private void Hyperlink_MakeGroup_OnClick(object sender, RoutedEventArgs e)
        {    
            GrGoodyList.Clear();
            IsGroupModeOn = true;

            bool odd = false;
            foreach (var g in GoodyList.Where(s=>s.ListKZNTM!=null  && s.ListKZNTM.Any()))
            {
                foreach (var cat in g.ListKZNTM.GroupBy(s => s.NTM_CAT))
                {
                    // E.g. codes B and A with only A selected give catstr "A;B" and catstr_slc
                    // "A". A goody with the same codes and selection joins that group.
                    string catstr = cat.Select(s => s.NTM_code).OrderBy(s => s).Aggregate((s, n) => { return s + ";" + n; });
                    string catstr_slc = 
                        cat.Any(s => s.IsSelected) ? 
                            cat.Where(s => s.IsSelected).Select(s => s.NTM_code).OrderBy(s => s).Aggregate((s, n) => { return s + ";" + n;}) 
                            :"";
                      

                    GoodyNTRGroup gr;
                    gr = GrGoodyList.FirstOrDefault(s => s.Cats_str == catstr &&  s.Catstr_slc == catstr_slc);

                    if (gr != null)
                    {
                        gr.Glist.Add(g);
                    }
                    else
                    {
                        gr = new GoodyNTRGroup(odd);
                        gr.Glist.Add(g);
                        gr.Cats_str = catstr;
                        gr.Catstr_slc = catstr_slc;
                        gr.CatList.Clear();
                        // CatList holds the KZNTM objects of the goody that created the group; the
                        // group's checkboxes edit these objects.
                        gr.CatList.AddRange(cat);

                        GrGoodyList.Add(gr);
                        odd = !odd;
                    }
                }
            }

            // The second OrderBy sets the primary key, so rows are ordered by selection string.
            // OrderBy is stable, so ties keep the code-list order.
            GrGoodyList = new BindingList<GoodyNTRGroup>(GrGoodyList.OrderBy(s => s.Cats_str).OrderBy(s=>s.Catstr_slc).ToList());

            // Reassigns the alternating flag in sorted order, starting from the value left after
            // creation.
            foreach (var gr in GrGoodyList)
            {
                gr._oddsign = odd;
                odd = !odd;
            }

            // The property now holds a new list and the window raises no change notification, so
            // the binding is set again to pick it up.
            ListBoxGroup_main.SetBinding(ListView.ItemsSourceProperty, new Binding("GrGoodyList") { Source = this, Mode = BindingMode.TwoWay });
        }
        private void Hyperlink_UnMakeGroup_OnClick(object sender, RoutedEventArgs e)
        {
            IsGroupModeOn = false;
        }


        private void BaseEdit_grouped_OnEditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            if (!IsGroupModeOn) return;

            // Tag is the group; all of its CatList items come from one category.
            var _g = ((CheckEdit)e.Source).Tag as GoodyNTRGroup;
            var item = ((CheckEdit)e.Source).DataContext as KZNTM;
            if (_g.isworking) return;
            _g.isworking = true;



            var l = _g.CatList.Where(s => s != item).ToList();

            // Same exclusivity rule as the flat list, applied to the group's shared items.
            if (item.NTM_MUL == false)
            {
                l.ForEach(s => { s.IsSelected = false; });
            }
            else
            {
                l.ForEach(s =>
                {
                    if (s.NTM_MUL == false)
                    {
                        s.IsSelected = false;
                    }
                });
            }


            // Copies each option's state by NTM_code to every goody in the group and rebuilds its
            // restriction string from all its selected options. For the goody that created the
            // group the objects are the same, so the copy changes nothing.
            _g.Glist.ForEach(s =>
            {
                s.isworking = true;
                foreach (var cat in _g.CatList)
                {
                    var gcat = s.ListKZNTM.FirstOrDefault(d => d.NTM_code == cat.NTM_code);
                    if (gcat != null)
                    {
                        gcat.IsSelected = cat.IsSelected;
                    }
                }

                s.GtdGoody.RestrictionSign_lorlavio = s.ListKZNTM.Any(d => d.IsSelected) ? s.ListKZNTM.Where(d => d.IsSelected).Select(d => d.NTM_code).Aggregate((d, n) => { return d + ";" + n; }) : "";
                s.isworking = false;
            });




            _g.isworking = false;
        }

        /// <summary>
        /// Clears every option and the restriction string of each goody that has options. Goods
        /// without options keep their string.
        /// </summary>
        private void ButtonBase_clear_OnClick(object sender, RoutedEventArgs e)
        {
            
            foreach (var g in GoodyList)
            {
                g.isworking = true;
                if (g.ListKZNTM != null && g.ListKZNTM.Any())
                {
                    g.ListKZNTM.ForEach(s =>
                    {
                        s.IsSelected = false;
                    });
                    g.GtdGoody.RestrictionSign_lorlavio = "";
                }
                g.isworking = false;
            }

        }
    }
}
