// Stand-in for DevExpress.Xpf.Core.TabControlSelectionChangingEventArgs: a tab change that a handler may cancel.
using System.ComponentModel;

namespace DevExpress.Xpf.Core
{
	public class TabControlSelectionChangingEventArgs : CancelEventArgs
	{
		public TabControlSelectionChangingEventArgs(int oldSelectedIndex, int newSelectedIndex)
		{
			OldSelectedIndex = oldSelectedIndex;
			NewSelectedIndex = newSelectedIndex;
		}

		/// <summary>
		/// Ignores both items; DevExpress keeps them as OldSelectedItem and NewSelectedItem.
		/// </summary>
		public TabControlSelectionChangingEventArgs(int oldSelectedIndex, int newSelectedIndex, object oldSelectedItem, object newSelectedItem)
			: this(oldSelectedIndex, newSelectedIndex)
		{
		}

		public int OldSelectedIndex { get; private set; }

		public int NewSelectedIndex { get; private set; }
	}
}
