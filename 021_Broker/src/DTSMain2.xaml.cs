using System.Windows.Controls;

namespace Broker
{
	/// <summary>
	/// The DTS-2 page of a declaration: its goods with the customs value of box 45.
	/// </summary>
	public partial class DTSMain2 : UserControl
	{
		private BrokerDataClasses.GTD fDataSource;

		public DTSMain2()
		{
			InitializeComponent();
		}

		public BrokerDataClasses.GTD DataSource
		{
			get { return fDataSource; }
			set
			{
				fDataSource = value;
				gridGoods.ItemsSource = value?.Goodys;
			}
		}
	}
}
