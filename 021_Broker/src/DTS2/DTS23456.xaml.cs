using System.ComponentModel;
using System.Windows.Controls;
using BrokerDataClasses.DTS2;
using DevExpress.Xpf.Grid;

namespace Broker.DTS2
{
	/// <summary>
	/// A customs-value calculation sheet of DTS-2 (methods 2, 3 and 6; 4 and 6; 5 and 6; 6 on
	/// method 1): the sheet's lines as rows and the goods of that method as columns (DTSEditList).
	/// </summary>
	public partial class DTS23456 : UserControl
	{
		public DTS23456(DTSout_CUType data, DTSEditListType listType)
		{
			InitializeComponent();
			List = new DTSEditList(data, listType);
			switch (listType)
			{
				case DTSEditListType.DTS236: txtTitle.Text = "Методы 2, 3, 6"; break;
				case DTSEditListType.DTS46: txtTitle.Text = "Методы 4, 6"; break;
				case DTSEditListType.DTS56: txtTitle.Text = "Методы 5, 6"; break;
				case DTSEditListType.DTS6_1: txtTitle.Text = "Метод 6 на основе метода 1"; break;
			}
			foreach (PropertyDescriptor property in ((ITypedList)List).GetItemProperties(null))
			{
				grid.Columns.Add(new GridColumn { FieldName = property.Name, Header = property.DisplayName });
			}
			grid.ItemsSource = List;
		}

		/// <summary>The sheet the grid shows.</summary>
		public DTSEditList List { get; private set; }
	}
}
