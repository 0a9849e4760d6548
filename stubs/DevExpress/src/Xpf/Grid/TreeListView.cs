// Stand-in for DevExpress.Xpf.Grid.TreeListView: the tree view of a TreeListControl, a WPF TreeView
// of TreeListNodes built from the rows' KeyFieldName/ParentFieldName (a row whose parent key names
// no row is a root); single selection, the focused node being the selected one.
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace DevExpress.Xpf.Grid
{
	public class TreeListView : ContentControl
	{
		private readonly TreeView fTree = new TreeView();
		private readonly StackPanel fHeader = new StackPanel { Orientation = Orientation.Horizontal };
		private List<TreeListNode> fNodes = new List<TreeListNode>();
		private TreeListNode fFocusedNode;

		public TreeListView()
		{
			Style style = new Style(typeof(TreeViewItem));
			style.Setters.Add(new Setter(TreeViewItem.IsExpandedProperty, new Binding("IsExpanded") { Mode = BindingMode.TwoWay }));
			style.Setters.Add(new Setter(TreeViewItem.IsSelectedProperty, new Binding("IsSelected") { Mode = BindingMode.TwoWay }));
			fTree.ItemContainerStyle = style;
			fTree.SelectedItemChanged += (s, e) =>
			{
				if (e.NewValue is TreeListNode node)
				{
					FocusedNode = node;
				}
			};
			fTree.AddHandler(TreeViewItem.SelectedEvent, new RoutedEventHandler((s, e) => ((TreeViewItem)e.OriginalSource).BringIntoView()));
			DockPanel panel = new DockPanel();
			DockPanel.SetDock(fHeader, Dock.Top);
			panel.Children.Add(fHeader);
			panel.Children.Add(fTree);
			Content = panel;
		}

		public string KeyFieldName { get; set; }

		public string ParentFieldName { get; set; }

		/// <summary>
		/// AutoWidth, AllowEditing and NavigationStyle are only stored: cells are read-only text
		/// blocks, unlike DevExpress, where AllowEditing lets cells be edited.
		/// </summary>
		public bool AutoWidth { get; set; }

		public bool AllowEditing { get; set; }

		public GridViewNavigationStyle NavigationStyle { get; set; }

		internal TreeListControl Control { get; set; }

		/// <summary>The root nodes.</summary>
		public List<TreeListNode> Nodes
		{
			get { return fNodes; }
		}

		public TreeListNode FocusedNode
		{
			get { return fFocusedNode; }
			set
			{
				if (fFocusedNode == value)
				{
					return;
				}
				if (fFocusedNode != null)
				{
					fFocusedNode.IsSelected = false;
				}
				fFocusedNode = value;
				if (value != null)
				{
					value.IsSelected = true;
				}
			}
		}

		/// <summary>The row of the focused node; set, it focuses the node showing that row (a row no node shows leaves the focus).</summary>
		public object FocusedRow
		{
			get { return fFocusedNode?.Content; }
			set { FocusedNode = All(fNodes).FirstOrDefault(n => Equals(n.Content, value)) ?? fFocusedNode; }
		}

		public IList SelectedRows
		{
			get { return fFocusedNode == null ? new object[0] : new[] { fFocusedNode.Content }; }
		}

		public TreeListNode[] GetSelectedNodes()
		{
			return fFocusedNode == null ? new TreeListNode[0] : new[] { fFocusedNode };
		}

		/// <summary>Builds the nodes from the control's rows and columns again.</summary>
		internal void Refresh()
		{
			fFocusedNode = null;
			List<TreeListNode> all = ((Control?.ItemsSource as IEnumerable)?.Cast<object>() ?? Enumerable.Empty<object>()).Select(r => new TreeListNode(r)).ToList();
			Dictionary<object, TreeListNode> byKey = new Dictionary<object, TreeListNode>();
			foreach (TreeListNode node in all)
			{
				object key = Value(node.Content, KeyFieldName);
				if (key != null && !byKey.ContainsKey(key))
				{
					byKey.Add(key, node);
				}
			}
			fNodes = new List<TreeListNode>();
			foreach (TreeListNode node in all)
			{
				object parentKey = Value(node.Content, ParentFieldName);
				if (parentKey != null && byKey.TryGetValue(parentKey, out TreeListNode parent) && parent != node)
				{
					node.ParentNode = parent;
					parent.Nodes.Add(node);
				}
				else
				{
					fNodes.Add(node);
				}
			}

			FrameworkElementFactory row = new FrameworkElementFactory(typeof(StackPanel));
			row.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
			fHeader.Children.Clear();
			foreach (TreeListColumn column in Control?.Columns ?? Enumerable.Empty<TreeListColumn>())
			{
				FrameworkElementFactory cell = new FrameworkElementFactory(typeof(TextBlock));
				cell.SetBinding(TextBlock.TextProperty, new Binding("Content." + column.FieldName));
				cell.SetValue(FrameworkElement.MarginProperty, new Thickness(0, 0, 8, 0));
				TextBlock header = new TextBlock { Text = column.Header?.ToString(), FontWeight = FontWeights.Bold, Margin = new Thickness(0, 0, 8, 0) };
				if (column.Width > 0)
				{
					cell.SetValue(FrameworkElement.WidthProperty, column.Width);
					header.Width = column.Width;
				}
				row.AppendChild(cell);
				fHeader.Children.Add(header);
			}
			fTree.ItemTemplate = new HierarchicalDataTemplate(typeof(TreeListNode)) { ItemsSource = new Binding("Nodes"), VisualTree = row };
			fTree.ItemsSource = fNodes;
		}

		private static IEnumerable<TreeListNode> All(IEnumerable<TreeListNode> nodes)
		{
			foreach (TreeListNode node in nodes)
			{
				yield return node;
				foreach (TreeListNode child in All(node.Nodes))
				{
					yield return child;
				}
			}
		}

		private static object Value(object row, string field)
		{
			return string.IsNullOrEmpty(field) || row == null ? null : TypeDescriptor.GetProperties(row).Find(field, false)?.GetValue(row);
		}
	}
}
