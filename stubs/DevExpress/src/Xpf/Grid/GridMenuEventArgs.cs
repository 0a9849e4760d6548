// Stand-in for DevExpress.Xpf.Grid.GridMenuEventArgs: a grid's context menu is about to open.
using System;

namespace DevExpress.Xpf.Grid
{
	public class GridMenuEventArgs : EventArgs
	{
		public GridMenuEventArgs(GridMenuType menuType, GridMenuInfo menuInfo)
		{
			MenuType = menuType;
			MenuInfo = menuInfo;
		}

		public GridMenuType MenuType { get; }

		public GridMenuInfo MenuInfo { get; }
	}
}
