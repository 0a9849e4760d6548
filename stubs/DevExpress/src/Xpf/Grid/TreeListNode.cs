// Stand-in for DevExpress.Xpf.Grid.TreeListNode: one row of a TreeListView with its child rows.
using System.Collections.Generic;
using System.ComponentModel;

namespace DevExpress.Xpf.Grid
{
	public class TreeListNode : INotifyPropertyChanged
	{
		private bool fIsExpanded;
		private bool fIsSelected;

		public TreeListNode(object content)
		{
			Content = content;
			Nodes = new List<TreeListNode>();
		}

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>The row of ItemsSource this node shows.</summary>
		public object Content { get; private set; }

		public TreeListNode ParentNode { get; internal set; }

		public List<TreeListNode> Nodes { get; private set; }

		public bool IsExpanded
		{
			get { return fIsExpanded; }
			set { fIsExpanded = value; Changed("IsExpanded"); }
		}

		/// <summary>Whether the node is the focused one (bound to its tree item).</summary>
		public bool IsSelected
		{
			get { return fIsSelected; }
			set { fIsSelected = value; Changed("IsSelected"); }
		}

		private void Changed(string name)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
		}
	}
}
