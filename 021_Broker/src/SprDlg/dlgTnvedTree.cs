using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using BaseDict;
using BrokerDataClasses.Service;
using BrokerDataClasses.Spr;
using DevExpress.Xpf.Core;

namespace Broker.SprDlg
{
    /// <summary>
    /// Дерево кодов ТН ВЭД: узел - запись справочника, родитель - запись с самым длинным кодом,
    /// которым начинается код узла. Выбранная запись (sprTnvedTree) отдаётся через SelectedRow.
    /// </summary>
    public class dlgTnvedTree : BaseDictWindow
    {
        private readonly TreeView tree = new TreeView();
        private readonly TextBox eSearch = new TextBox();
        private readonly Button bOK = new Button { Content = "Выбрать", Width = 90, Margin = new Thickness(4), IsDefault = true };
        private readonly Button bCancel = new Button { Content = "Отмена", Width = 90, Margin = new Thickness(4), IsCancel = true };
        private IBindingList fDataSource;
        private string fCodeToSelect;
        private bool fIsModal;

        public DXTabControl dXTabControl1 = new DXTabControl();
        public DXTabItem pageTnvedTree = new DXTabItem { Header = "Дерево ТН ВЭД" };
        public DXTabItem pageTnvedInfo = new DXTabItem { Header = "Информация о коде" };

        /// <summary>
        /// Минимальная длина кода, который можно выбрать.
        /// </summary>
        public int MinLength { get; set; }

        public sprCountryRec Country { get; set; }

        public GoodsHelpDirection Direction { get; set; }

        public long PreOpenElapsedMs { get; set; }

        public bool IsOpenedFromManager { get; set; }

        public string VtoTnvedSearchText { get; private set; }

        public dlgTnvedTree(BaseDictionary aDict) : base(aDict)
        {
            Title = "ТН ВЭД";
            Width = 800;
            Height = 600;
            IsDialog = false;

            DockPanel search = new DockPanel { Margin = new Thickness(4) };
            Button bFind = new Button { Content = "Найти", Width = 90, Margin = new Thickness(4, 0, 0, 0) };
            bFind.Click += (s, e) => FindNext();
            DockPanel.SetDock(bFind, Dock.Right);
            search.Children.Add(bFind);
            search.Children.Add(eSearch);

            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(bOK);
            buttons.Children.Add(bCancel);
            bOK.Click += (s, e) => Confirm();
            bCancel.Click += (s, e) => Close();
            // Двойной щелчок по разделу только раскрывает его.
            tree.MouseDoubleClick += (s, e) => { if ((SelectedRow as sprTnvedTree)?.Code.Length >= MinLength) Confirm(); };

            DockPanel treePage = new DockPanel();
            DockPanel.SetDock(search, Dock.Top);
            DockPanel.SetDock(buttons, Dock.Bottom);
            treePage.Children.Add(search);
            treePage.Children.Add(buttons);
            treePage.Children.Add(tree);
            pageTnvedTree.Content = treePage;

            dXTabControl1.Items.Add(pageTnvedTree);
            dXTabControl1.Items.Add(pageTnvedInfo);
            dXTabControl1.SelectedItem = pageTnvedTree;
            Content = dXTabControl1;
        }

        /// <summary>
        /// Код, на котором дерево открывается (самый длинный код дерева, которым он начинается).
        /// </summary>
        public string CodeToSelect
        {
            get { return fCodeToSelect; }
            set
            {
                fCodeToSelect = value;
                SelectCode(value);
            }
        }

        public override IBindingList DataSource
        {
            get { return fDataSource; }
            set
            {
                fDataSource = value;
                BuildTree();
                SelectCode(fCodeToSelect);
            }
        }

        public override object SelectedRow
        {
            get { return (tree.SelectedItem as TreeViewItem)?.Tag; }
            set
            {
                TreeViewItem item = AllItems().FirstOrDefault(i => Equals(i.Tag, value));
                if (item != null) SelectItem(item);
            }
        }

        public override bool IsModal
        {
            get { return fIsModal; }
            set
            {
                fIsModal = value;
                bOK.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public void SetSearchText(string text)
        {
            eSearch.Text = text ?? "";
        }

        public void SetVtoTnvedSearchText(string text)
        {
            VtoTnvedSearchText = text;
        }

        private void BuildTree()
        {
            tree.Items.Clear();
            if (fDataSource == null) return;
            Stack<TreeViewItem> path = new Stack<TreeViewItem>();
            foreach (sprTnvedTree rec in fDataSource.OfType<sprTnvedTree>().Where(r => !string.IsNullOrEmpty(r.Code)).OrderBy(r => r.Code, StringComparer.Ordinal))
            {
                while (path.Count > 0 && !IsChild(rec, (sprTnvedTree)path.Peek().Tag))
                    path.Pop();
                TreeViewItem item = new TreeViewItem { Header = rec.Code + "  " + rec.Name, Tag = rec };
                if (path.Count > 0) path.Peek().Items.Add(item);
                else tree.Items.Add(item);
                path.Push(item);
            }
        }

        private static bool IsChild(sprTnvedTree rec, sprTnvedTree parent)
        {
            return rec.Code.Length > parent.Code.Length && rec.Code.StartsWith(parent.Code, StringComparison.Ordinal);
        }

        private IEnumerable<TreeViewItem> AllItems()
        {
            Stack<TreeViewItem> stack = new Stack<TreeViewItem>(tree.Items.OfType<TreeViewItem>().Reverse());
            while (stack.Count > 0)
            {
                TreeViewItem item = stack.Pop();
                yield return item;
                foreach (TreeViewItem child in item.Items.OfType<TreeViewItem>().Reverse())
                    stack.Push(child);
            }
        }

        private void SelectCode(string code)
        {
            if (string.IsNullOrEmpty(code)) return;
            TreeViewItem best = AllItems().Where(i => code.StartsWith(((sprTnvedTree)i.Tag).Code, StringComparison.Ordinal))
                .OrderByDescending(i => ((sprTnvedTree)i.Tag).Code.Length).FirstOrDefault();
            if (best != null) SelectItem(best);
        }

        private void SelectItem(TreeViewItem item)
        {
            for (TreeViewItem parent = item.Parent as TreeViewItem; parent != null; parent = parent.Parent as TreeViewItem)
                parent.IsExpanded = true;
            item.IsSelected = true;
            item.BringIntoView();
        }

        /// <summary>
        /// Следующий после выбранного узел, чей код или наименование содержит текст поиска.
        /// </summary>
        private void FindNext()
        {
            string text = eSearch.Text.Trim();
            if (text.Length == 0) return;
            List<TreeViewItem> items = AllItems().ToList();
            int start = items.IndexOf(tree.SelectedItem as TreeViewItem) + 1;
            TreeViewItem found = items.Skip(start).Concat(items.Take(start))
                .FirstOrDefault(i => i.Header.ToString().IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0);
            if (found != null) SelectItem(found);
            else MessageBox.Show(this, "Ничего не найдено.", "Поиск", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        private void Confirm()
        {
            if (!IsModal) return;
            sprTnvedTree rec = SelectedRow as sprTnvedTree;
            if (rec == null || rec.Code.Length < MinLength)
            {
                MessageBox.Show(this, "Выберите код ТН ВЭД длиной не менее " + MinLength + " знаков.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            OnOkClicked(EventArgs.Empty);
            Close();
        }
    }
}
