// Stand-in for DevExpress.Xpf.Core.DXTabControl: a WPF TabControl.
using System.Windows.Controls;

namespace DevExpress.Xpf.Core
{
	public class DXTabControl : TabControl
	{
		private int fSelectedIndex = -1;

		public DXTabControl()
		{
			// Selection changes of lists inside the tabs bubble up here too; only the tabs' own are passed on.
			base.SelectionChanged += (s, e) =>
			{
				if (e.OriginalSource == this)
				{
					int oldIndex = fSelectedIndex;
					// The stand-in asks after WPF has switched: a cancelled change switches back.
					TabControlSelectionChangingEventArgs changing = new TabControlSelectionChangingEventArgs(oldIndex, SelectedIndex);
					SelectionChanging?.Invoke(this, changing);
					if (changing.Cancel && oldIndex != SelectedIndex)
					{
						SelectedIndex = oldIndex;
						return;
					}
					fSelectedIndex = SelectedIndex;
					SelectionChanged?.Invoke(this, new TabControlSelectionChangedEventArgs(oldIndex, fSelectedIndex));
				}
			};
		}

		public new event TabControlSelectionChangedEventHandler SelectionChanged;

		public event TabControlSelectionChangingEventHandler SelectionChanging;

		public object SelectedTabItem
		{
			get { return SelectedItem; }
			set { SelectedItem = value; }
		}
	}
}
