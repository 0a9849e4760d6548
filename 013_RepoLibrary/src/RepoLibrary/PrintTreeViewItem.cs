using System.Windows;
using System.Windows.Controls;

namespace RepoLibrary
{
    /// <summary>
    /// Узел дерева документов диалога печати: флажок и название. Data holds the PrintDocument,
    /// VisualPage or IOtherDocument of the node. Checking or unchecking a node does the same to
    /// the nodes under it.
    /// </summary>
    public class PrintTreeViewItem : TreeViewItem
    {
        public CheckBox checkBox;
        public TextBlock textBlock;
        /// <summary>
        /// The check state the node was added with.
        /// </summary>
        public bool def_ischecked;

        public PrintTreeViewItem(string name, string description, PrintTreeViewItem parent)
        {
            checkBox = new CheckBox { IsChecked = true, VerticalAlignment = VerticalAlignment.Center };
            textBlock = new TextBlock { Text = name, Margin = new Thickness(4, 0, 0, 0) };
            StackPanel header = new StackPanel { Orientation = Orientation.Horizontal };
            header.Children.Add(checkBox);
            header.Children.Add(textBlock);
            Header = header;
            if (!string.IsNullOrEmpty(description))
                ToolTip = description;
            def_ischecked = true;
            ParentItem = parent;
            checkBox.Checked += checkBox_Changed;
            checkBox.Unchecked += checkBox_Changed;
        }

        public PrintTreeViewItem ParentItem { get; private set; }

        public object Data { get; set; }

        public bool IsChecked
        {
            get { return checkBox.IsChecked == true; }
            set { checkBox.IsChecked = value; }
        }

        private void checkBox_Changed(object sender, RoutedEventArgs e)
        {
            foreach (object item in Items)
            {
                PrintTreeViewItem child = item as PrintTreeViewItem;
                if (child != null)
                    child.IsChecked = IsChecked;
            }
        }
    }
}
