/*
 * A dialog for picking a TnvedTree record whose trimmed Code is 10 characters long, either from a
 * hierarchical tree (first tab) or from a flat grid over the tnved10 list (second tab). On the
 * tree side, the user can jump to a code by typing its prefix, or search names and step through
 * the matches with Prior/Next; searchList and currentSearchPosition hold the state of that
 * stepping. On the grid side, typed text becomes DevExpress filter strings that filter by code
 * prefix or by name. SelectedTnved reads the tree's single selected row or the grid's focused row,
 * depending on the active tab, and bOK_Click sets DialogResult to true only when that record has a
 * 10-character code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Settings;
using DevExpress.Xpf.Grid;
using GoodsInfo.Domain;
using System.Text.RegularExpressions;
using RateViewer.Helpers;


namespace RateViewer.SprDlg
{
    /// <summary>
    /// Interaction logic for TnvedWindow.xaml
    /// </summary>
    public partial class TnvedWindow : DXWindow
    {
        /// <summary>
        /// Flat list shown in the tree tab; the name searches scan it, and their hits are then
        /// mapped back to tree nodes.
        /// </summary>
        private readonly List<TnvedTree> tnvedTree;
        /// <summary>
        /// List shown in the second-tab grid; eTnvedFilter_EditValueChanged scans it to focus the
        /// first row matching a code prefix.
        /// </summary>
        private readonly List<TnvedTree> tnved10;
        /// <summary>
        /// Result of the last name search; SetCurrentSearchPosition indexes into it, so it must be
        /// non-empty before stepping.
        /// </summary>
        private List<TnvedTree> searchList;
        /// <summary>
        /// Zero-based index into searchList of the match currently focused; Prior/Next move it by
        /// one.
        /// </summary>
        private int currentSearchPosition;

        /// <summary>
        /// Both lists are required and are bound directly as ItemsSource, so later changes to them
        /// are not copied into separate state here.
        /// </summary>
        public TnvedWindow(List<TnvedTree> tnvedTree, List<TnvedTree> tnved10)
        {
            WindowHelper.SetSmallIcon(this);

            if (tnvedTree == null)
            {
                throw new ArgumentNullException("tnvedTree", "tnvedTree is null.");
            }

            if (tnved10 == null)
            {
                throw new ArgumentNullException("tnved10", "tnved10 is null.");
            }

            // Must run before the assignments below, because treeList and gridTnved10 are created
            // by it.
            InitializeComponent();

            this.tnvedTree = tnvedTree;
            this.tnved10 = tnved10;
            treeList.ItemsSource = tnvedTree;
            gridTnved10.ItemsSource = tnved10;

            treeList.Focus();
        }

        /// <summary>
        /// Returns null when nothing usable is selected, so callers must check before reading Code.
        /// </summary>
        public TnvedTree SelectedTnved
        {
            get
            {
                if (tabs.SelectedIndex == 0)
                {
                    // In the tree tab, zero or several selected rows both count as no selection.
                    if (treeView.SelectedRows == null || treeView.SelectedRows.Count != 1)
                    {
                        return null;
                    }
                    return treeView.SelectedRows[0] as TnvedTree;
                }

                // Any tab other than the first reads the grid's focused row.
                return gridTnved10.GetFocusedRow() as TnvedTree;
            }
        }

        /// <summary>
        /// Getter returns an empty string rather than null when nothing is selected; the setter
        /// moves the tree to the closest existing code.
        /// </summary>
        public string SelectedTnvedCode
        {
            get
            {
                var tnved = SelectedTnved;
                return tnved == null ? string.Empty : tnved.Code;
            }
            set
            {
                if (value == null)
                {
                    return;
                }

                var code = value.Trim();
                TreeListNode node = null;

                // Tries the full code and then ever shorter prefixes, down to one character; for
                // example "8703239019" with no match retries "870323901", "87032390" and so on
                // until some node's code starts with the prefix.
                while (node == null)
                {
                    node = FindByCode(treeView.Nodes, code);

                    if (node != null || code.Length <= 1)
                    {
                        break;
                    }

                    code = code.Remove(code.Length - 1);
                }

                // A shortened or partial code (fewer than 10 characters) lands on a group node, so
                // its whole branch is opened; an exact 10-character hit only gets its ancestors
                // expanded.
                var isExpandChilds = code.Trim().Length < 10;

                NavigateToNode(node, isExpandChilds);
            }
        }

        /// <summary>
        /// Найти и перейти к коду ТН ВЭД.
        /// </summary>
        /// <param name="code">Код ТН ВЭД.</param>
        public void NavigateToCode(string code)
        {
            // Unlike the SelectedTnvedCode setter, this does not fall back to shorter prefixes; if
            // nothing matches, the tree is left as it is.
            var node = FindByCode(treeView.Nodes, code);

            NavigateToNode(node);
        }

        /// <summary>
        /// Double-clicking a leaf with a 10-character code confirms the dialog, while
        /// double-clicking any other node just expands it.
        /// </summary>
        private void TreeListControl_MouseDoubleClick_1(object sender, MouseButtonEventArgs e)
        {
            var selectedNodes = treeView.GetSelectedNodes();

            if (selectedNodes != null && selectedNodes.Count() == 1)
            {
                var node = selectedNodes[0];

                if (node.Content is TnvedTree && ((TnvedTree) node.Content).Code != null &&
                    ((TnvedTree) node.Content).Code.Trim().Length == 10)
                {
                    bOK_Click(null, null);
                }
                else
                {
                    node.IsExpanded = true;
                }
            }
        }

        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            // While the button panel is collapsed, neither the OK button nor a double-click closes
            // the dialog.
            if (gridButtons.Visibility == Visibility.Collapsed)
            {
                return;
            }

            var tnved = SelectedTnved;

            // A selected row with a null Code is treated as not having a 10-digit code.
            if (tnved == null || tnved.Code == null || tnved.Code.Trim().Length != 10)
            {
                DXMessageBox.Show(this, "Выберите 10-й код ТН ВЭД!", "Внимание!",
                                  MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // Setting DialogResult on a window opened with ShowDialog closes it, and ShowDialog
            // then returns this value.
            DialogResult = true;
        }

        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        #region Поиск по названию

        /// <summary>
        /// Case-insensitive substring match of the whole typed phrase against TreeName; blank or
        /// whitespace-only input gives an empty list.
        /// </summary>
        private static List<TnvedTree> FindByNameFullExp(List<TnvedTree> source, string name)
        {
            var list = new List<TnvedTree>();

            if (name != null && name.Trim().Length > 0)
            {
                var count = source.Count;

                for (var i = 0; i < count; i++)
                {
                    // The search text is escaped, so characters such as '(' or '.' are matched
                    // literally.
                    if (Regex.IsMatch(source[i].TreeName, Regex.Escape(name), RegexOptions.IgnoreCase))
                    {
                        list.Add(source[i]);
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Keeps a row when at least one typed word occurs in TreeName, ignoring case; the break
        /// stops after the first hit so no row is added twice.
        /// </summary>
        private static List<TnvedTree> FindByNameWordsAny(IList<TnvedTree> source, string name)
        {
            var list = new List<TnvedTree>();

            if (name != null && name.Trim().Length > 0 && !string.IsNullOrEmpty(name))
            {
                var count = source.Count;
                // Empty entries from repeated or leading spaces are dropped, because an empty
                // pattern would match every name and "Any" would then return all rows.
                var words = name.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

                if (words.Length > 0)
                {
                    for (var i = 0; i < count; i++)
                    {
                        foreach (var item in words)
                        {
                            if (Regex.IsMatch(source[i].TreeName, Regex.Escape(item), RegexOptions.IgnoreCase))
                            {
                                list.Add(source[i]);
                                break;
                            }
                        }
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Keeps a row only when every typed word occurs in TreeName, ignoring case, stopping at
        /// the first missing word.
        /// </summary>
        private static List<TnvedTree> FindByNameWordsAll(IList<TnvedTree> source, string name)
        {
            var list = new List<TnvedTree>();

            if (name != null && name.Trim().Length > 0 && !string.IsNullOrEmpty(name))
            {
                var count = source.Count;
                // Empty entries from doubled spaces are kept; as empty patterns they match every
                // name, so they do not narrow the result.
                var words = name.Split(' ');

                if (words.Length > 0)
                {
                    for (var i = 0; i < count; i++)
                    {
                        var canAppend = true;

                        foreach (var item in words)
                        {
                            if (!Regex.IsMatch(source[i].TreeName, Regex.Escape(item), RegexOptions.IgnoreCase))
                            {
                                canAppend = false;
                                break;
                            }
                        }

                        if (canAppend)
                        {
                            list.Add(source[i]);
                        }
                    }
                }
            }

            return list;
        }

        #endregion Поиск по названию

        /// <summary>
        /// Depth-first, parents before children, returning the first node whose trimmed code starts
        /// with the trimmed search code (ordinal comparison).
        /// </summary>
        private static TreeListNode FindByCode(IEnumerable<TreeListNode> nodes, string code)
        {
            if (code == null)
            {
                return null;
            }
            code = code.Trim();

            foreach (var node in nodes)
            {
                var tnved = node.Content as TnvedTree;
                // Nodes without a TnvedTree or a Code compare as an empty code, so they never
                // match a non-empty prefix, but their children are still searched.
                var nodeCode = tnved != null && tnved.Code != null ? tnved.Code.Trim() : "";

                // For example, search "8703" matches node code "8703239019" because its first four
                // characters are "8703"; a node code shorter than the search is skipped.
                if (nodeCode.Length >= code.Length &&
                    string.CompareOrdinal(nodeCode.Substring(0, code.Length), code) == 0)
                {
                    return node;
                }

                var child = FindByCode(node.Nodes, code);

                if (child != null)
                {
                    return child;
                }
            }

            return null;
        }

        /// <summary>
        /// Locates the tree node that displays a given record, so that name-search hits from the
        /// flat list can be focused in the tree.
        /// </summary>
        private static TreeListNode FindByTnvedTree(IEnumerable<TreeListNode> nodes, TnvedTree tnved)
        {
            if (tnved == null)
            {
                return null;
            }

            foreach (var node in nodes)
            {
                // Uses object Equals, so the match depends on TnvedTree's equality and not only on
                // reference identity.
                if (Equals(node.Content, tnved))
                {
                    return node;
                }

                var child = FindByTnvedTree(node.Nodes, tnved);
                if (child != null)
                {
                    return child;
                }
            }

            return null;
        }

        /// <summary>
        /// Поиск по коду Тн Вэд.
        /// </summary>
        private void eTnved_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            FindTreeCode();
        }

        /// <summary>
        /// Выполнить поиск по коду Тн Вэд.
        /// </summary>
        private void FindTreeCode()
        {
            // Runs on every edit and on Enter, so the tree follows the code prefix as it is typed.
            var node = FindByCode(treeView.Nodes, eTnved.Text);
            NavigateToNode(node);
        }

        /// <summary>
        /// Перейти к узлу ТН ВЭД.
        /// </summary>
        /// <param name="node">Узел TreeList.</param>
        /// <param name="isExpandChilds">Признак раскрытия дочерних элементов (кодов ТН ВЭД).</param>
        private void NavigateToNode(TreeListNode node, bool isExpandChilds = false)
        {
            if (node == null)
            {
                return;
            }

            // Every ancestor is expanded first; otherwise the node is not displayed and focusing
            // it would not bring it into view.
            for (var parent = node.ParentNode; parent != null; parent = parent.ParentNode)
            {
                parent.IsExpanded = true;
            }

            treeView.FocusedNode = node;

            if (isExpandChilds)
            {
                ExpandChilds(node);
            }
        }

        /// <summary>
        /// Рекурсивно раскрыть дочернюю ветку ТН ВЭД.
        /// </summary>
        /// <param name="node">Корневой узел ветки.</param>
        private void ExpandChilds(TreeListNode node)
        {
            if (node == null)
            {
                return;
            }

            node.IsExpanded = true;

            foreach (var child in node.Nodes)
            {
                ExpandChilds(child);
            }
        }

        private void eName_EditValueChanged_1(object sender, EditValueChangedEventArgs e)
        {

        }

        /// <summary>
        /// Поиск в наименованиях ТН ВЭД.
        /// </summary>
        private void FindTreeText()
        {
            // The wait cursor is always reset in finally, even if the search throws.
            BeginWaitCursor();
            try
            {
                // Index 0 is the whole phrase, 1 any word and 2 all words, matching the combo
                // order.
                var order = comboSearchType.SelectedIndex;
                switch (order)
                {
                    case 0:
                        // Полное выражение.
                        {
                            searchList = FindByNameFullExp(tnvedTree, eName.Text);
                            break;
                        }
                    case 1:
                        // Любое из слов.
                        {
                            searchList = FindByNameWordsAny(tnvedTree, eName.Text);
                            break;
                        }
                    case 2:
                        // Все слова.
                        {
                            searchList = FindByNameWordsAll(tnvedTree, eName.Text);
                            break;
                        }
                }

                // The result counter is shown only when something matched, and the first hit is
                // focused at once.
                if (searchList != null && searchList.Count > 0)
                {
                    textSearchResult.Visibility = Visibility.Visible;
                    SetCurrentSearchPosition(0);
                }
                else
                {
                    textSearchResult.Visibility = Visibility.Collapsed;
                }

                runTotalSearchResult.Text = searchList.Count.ToString();
            }
            finally
            {
                EndWaitCursor();
            }
        }

        /// <summary>
        /// Перейти к наименованию ТН ВЭД с указанным индексом.
        /// </summary>
        /// <param name="position">Индекс перехода (в коллекции searchList).</param>
        private void SetCurrentSearchPosition(int position)
        {
            // Shows the position one-based next to the total, focuses the matching tree node, then
            // enables only the steps that stay in range.
            currentSearchPosition = position;
            runCuttentSearchPosition.Text = (position + 1).ToString();
            var node = FindByTnvedTree(treeView.Nodes, searchList[position]);
            NavigateToNode(node);

            // For example, with 3 hits at position 2 the label shows "3", Prior is enabled and
            // Next is disabled, so Next can never index past the end.
            linkPrior.IsEnabled = position != 0;
            linkNext.IsEnabled = position < (searchList.Count - 1);
        }

        private void linkNext_Click_1(object sender, RoutedEventArgs e)
        {
            SetCurrentSearchPosition(currentSearchPosition + 1);
        }

        private void linkPrior_Click_1(object sender, RoutedEventArgs e)
        {
            SetCurrentSearchPosition(currentSearchPosition - 1);
        }

        private void comboSearchType_SelectedIndexChanged_1(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Найти по названию.
        /// </summary>
        private void bFindTreeName_Click_1(object sender, RoutedEventArgs e)
        {
            FindTreeText();
        }

        private void eName_KeyDown_1(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                bFindTreeName_Click_1(null, null);
            }
        }

        private void comboSearchType_KeyDown_1(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                bFindTreeName_Click_1(null, null);
            }
        }

        private void eTnved_KeyDown_1(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                FindTreeCode();
            }
        }

        /// <summary>
        /// The code and name filter toggles exclude each other; checking one unchecks the other,
        /// whose Unchecked handler clears FilterString before this one sets it.
        /// </summary>
        private void bCodeFilter_Checked_1(object sender, RoutedEventArgs e)
        {
            BeginWaitCursor();
            try
            {
                if (bNameFilter.IsChecked == true)
                {
                    bNameFilter.IsChecked = false;
                }
                // Prefix filter in DevExpress criteria syntax; for example, text "8703" gives
                // "Code like '8703%'".
                gridTnved10.FilterString = "Code like '" + EscapeFilterValue(eTnvedFilter.Text) + "%'";
            }
            finally
            {
                EndWaitCursor();
            }
        }

        private void bCodeFilter_Unchecked_1(object sender, RoutedEventArgs e)
        {
            gridTnved10.FilterString = "";
        }

        private void bNameFilter_Checked_1(object sender, RoutedEventArgs e)
        {
            BeginWaitCursor();
            try
            {
                if (bCodeFilter.IsChecked == true)
                {
                    bCodeFilter.IsChecked = false;
                }
                Filter10();
            }
            finally
            {
                EndWaitCursor();
            }
        }

        private void bNameFilter_Unchecked_1(object sender, RoutedEventArgs e)
        {
            gridTnved10.FilterString = "";
        }

        /// <summary>
        /// Выполнить фильтрацию на закладке 10-го кода ТН ВЭД
        /// </summary>
        private void Filter10()
        {
            BeginWaitCursor();
            try
            {
                if (string.IsNullOrEmpty(eNameFilter.Text))
                {
                    gridTnved10.IsFilterEnabled = false;
                }

                // Filtering is switched off while FilterString is rebuilt piece by piece, and
                // switched back on once the string is complete.
                gridTnved10.IsFilterEnabled = false;
                if (comboFilterType.SelectedIndex == 0)
                {
                    gridTnved10.FilterString = string.Format("[Name] Like '%{0}%'", EscapeFilterValue(eNameFilter.Text));
                }

                if (comboFilterType.SelectedIndex == 1)
                {
                    // Mode 1 joins the words with Or; for example, "steel pipe" becomes "[Name]
                    // Like '%steel%' Or [Name] Like '%pipe%'".
                    var words = eNameFilter.Text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    gridTnved10.FilterString = "";
                    for (var i = 0; i < words.Count(); i++)
                    {
                        if (!string.IsNullOrEmpty(gridTnved10.FilterString))
                        {
                            gridTnved10.FilterString += " Or ";
                        }
                        gridTnved10.FilterString += string.Format("[Name] Like '%{0}%'", EscapeFilterValue(words[i]));
                    }

                }

                if (comboFilterType.SelectedIndex == 2)
                {
                    // Mode 2 joins the words with And; empty words from doubled spaces become
                    // "Like '%%'" terms, which match every name.
                    var words = eNameFilter.Text.Split(' ');
                    gridTnved10.FilterString = "";
                    for (var i = 0; i < words.Count(); i++)
                    {
                        if (!string.IsNullOrEmpty(gridTnved10.FilterString))
                        {
                            gridTnved10.FilterString += " And ";
                        }
                        gridTnved10.FilterString += string.Format("[Name] Like '%{0}%'", EscapeFilterValue(words[i]));
                    }
                }

                gridTnved10.IsFilterEnabled = true;
            }
            finally
            {
                EndWaitCursor();
            }
        }

        /// <summary>
        /// Экранировать значение для строки фильтра.
        /// </summary>
        private static string EscapeFilterValue(string value)
        {
            // Doubles single quotes so typed text cannot end the quoted literal in a filter
            // string; for example, O'Neil becomes O''Neil.
            return value == null ? value : value.Replace("'", "''");
        }

        private void eTnvedFilter_EditValueChanged_1(object sender, EditValueChangedEventArgs e)
        {
            // Focuses the first grid row whose code starts with the typed text, using an exact,
            // case-sensitive comparison; when none match, FocusedRow is set to null.
            viewTnved10.FocusedRow = tnved10.FirstOrDefault(t => t.Code != null
                                                                  && t.Code.Length >= eTnvedFilter.Text.Length &&
                                                                  t.Code.Substring(0, eTnvedFilter.Text.Length) ==
                                                                  eTnvedFilter.Text);
        }

        private void eTnvedFilter_KeyDown_1(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // Unchecking and then rechecking makes the Checked handler run again, so Enter
                // reapplies the filter with the new text even if the toggle was already on.
                bCodeFilter.IsChecked = false;
                bCodeFilter.IsChecked = true;
            }
        }

        private void eNameFilter_KeyDown_1(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                bNameFilter.IsChecked = false;
                bNameFilter.IsChecked = true;
            }
        }

        private void gridTnved10_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            bOK_Click(null, null);
        }
        #region WaitCursor
        private void BeginWaitCursor()
        {
            Cursor = Cursors.Wait;
        }

        private void EndWaitCursor()
        {
            Cursor = Cursors.Arrow;
        }
        #endregion
        private void tabs_SelectionChanged_1(object sender, TabControlSelectionChangedEventArgs e)
        {
            if (tabs.SelectedIndex == 0)
            {
                // Carries the focused record across tabs so that switching tabs keeps the same
                // item focused.
                treeView.FocusedRow = gridTnved10.GetFocusedRow();
            }
            else
            {
                viewTnved10.FocusedRow = treeView.FocusedRow;
            }
        }

        private void eTnved_PreviewTextInput_1(object sender, TextCompositionEventArgs e)
        {
            // Only the first character of each text input is checked; input whose first character
            // is not a digit is swallowed.
            if (!Char.IsDigit(e.Text[0]))
            {
                e.Handled = true;
            }
        }

        private void DXWindow_Loaded(object sender, RoutedEventArgs e)
        {
            WindowHelper.HideMinimizeButton(this);
        }
    }
}
