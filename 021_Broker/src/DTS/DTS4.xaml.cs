using System.Linq;
using System.Windows.Controls;

namespace Broker.DTS
{
	/// <summary>
	/// The additional sheet of DTS-2: the declaration's goods after the first (the main sheet holds
	/// the first), with the customs value of box 45.
	/// </summary>
	public partial class DTS4 : UserControl
	{
		private BrokerDataClasses.GTD fDataSource;

		public DTS4()
		{
			InitializeComponent();
		}

		public BrokerDataClasses.GTD DataSource
		{
			get { return fDataSource; }
			set
			{
				fDataSource = value;
				gridGoods.ItemsSource = value?.Goodys.Skip(1).ToList();
			}
		}
	}
}
