// Stand-in for DevExpress.Xpf.Grid.TreeListControl: shows ItemsSource as a tree in its View,
// built from the rows' KeyFieldName/ParentFieldName.
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Grid
{
	public class TreeListControl : ContentControl
	{
		/// <summary>
		/// Nodes rebuild only when ItemsSource is replaced; unlike DevExpress, changes inside the
		/// same observable collection show nothing here.
		/// </summary>
		public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(object), typeof(TreeListControl),
			new PropertyMetadata(null, (d, e) => ((TreeListControl)d).View?.Refresh()));

		public static readonly DependencyProperty ViewProperty = DependencyProperty.Register("View", typeof(TreeListView), typeof(TreeListControl),
			new PropertyMetadata(null, (d, e) => ((TreeListControl)d).OnViewChanged((TreeListView)e.OldValue, (TreeListView)e.NewValue)));

		public TreeListControl()
		{
			Columns = new Collection<TreeListColumn>();
		}

		public object ItemsSource
		{
			get { return GetValue(ItemsSourceProperty); }
			set { SetValue(ItemsSourceProperty, value); }
		}

		public TreeListView View
		{
			get { return (TreeListView)GetValue(ViewProperty); }
			set { SetValue(ViewProperty, value); }
		}

		public Collection<TreeListColumn> Columns { get; }

		private void OnViewChanged(TreeListView oldView, TreeListView newView)
		{
			if (oldView != null)
			{
				oldView.Control = null;
			}
			if (newView != null)
			{
				newView.Control = this;
			}
			Content = newView;
			newView?.Refresh();
		}

		protected override void OnInitialized(System.EventArgs e)
		{
			base.OnInitialized(e);
			View?.Refresh();
		}
	}
}
