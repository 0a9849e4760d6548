/*
 * Works inside a LayerManager held in Tag: one button removes this control's layer by Z index, the
 * other opens an eG18 layer.
 */
using System.Windows;
using System.Windows.Controls;
using Broker.Transit;

namespace Broker.GTD
{
	public partial class eTest : UserControl
	{
		public eTest()
		{
			this.InitializeComponent();
		}

		private void button1_Click(object sender, RoutedEventArgs e)
		{
			(this.Tag as LayerManager).BackLayer((int)Canvas.GetZIndex(this));
		}

		private void button2_Click(object sender, RoutedEventArgs e)
		{
			(this.Tag as LayerManager).AddLayer(480, (int)Canvas.GetTop(this) + 30, new eG18(), sender as FrameworkElement);
		}
	}
}
