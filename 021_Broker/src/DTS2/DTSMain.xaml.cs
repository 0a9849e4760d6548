using System.Windows.Controls;
using System.Windows.Data;
using BrokerDataClasses.DTS2;
using DevExpress.Xpf.Editors;

namespace Broker.DTS2
{
	/// <summary>
	/// The main sheet of DTS-2: the customs-value method, the documents of box 8 and the goods with
	/// their method and customs value.
	/// </summary>
	public partial class DTSMain : UserControl
	{
		public LayerManager fLayerManager;

		public DTSMain(DTSout_CUType data)
		{
			InitializeComponent();
			DataSource = data;
			eCustomsCostMethodCode.SetBinding(TextEdit.EditValueProperty, new Binding("CustomsCostMethodCode") { Source = data, Mode = BindingMode.TwoWay });
			eBaseMethodCode.SetBinding(TextEdit.EditValueProperty, new Binding("BaseMethodCode") { Source = data, Mode = BindingMode.TwoWay });
			data.G8.ReCalcStringValue();
			g8.SetBinding(TextBlock.TextProperty, new Binding("StringValue") { Source = data.G8, Mode = BindingMode.OneWay });
			gridGoods.ItemsSource = data.DTSout_CUGoodsCustomsCost;
		}

		public DTSout_CUType DataSource { get; private set; }
	}
}
