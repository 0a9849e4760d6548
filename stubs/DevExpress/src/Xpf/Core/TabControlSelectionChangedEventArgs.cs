// Stand-in for DevExpress.Xpf.Core.TabControlSelectionChangedEventArgs: the tab selected before and now.
using System;

namespace DevExpress.Xpf.Core
{
	/// <summary>
	/// Lacks DevExpress's OldSelectedItem and NewSelectedItem properties.
	/// </summary>
	public class TabControlSelectionChangedEventArgs : EventArgs
	{
		public TabControlSelectionChangedEventArgs(int oldSelectedIndex, int newSelectedIndex)
		{
			OldSelectedIndex = oldSelectedIndex;
			NewSelectedIndex = newSelectedIndex;
		}

		public int OldSelectedIndex { get; private set; }

		public int NewSelectedIndex { get; private set; }
	}
}
