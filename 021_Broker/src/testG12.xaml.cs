/*
 * A test control with a grid bound to a BindingList of test2 rows, two of them added empty at
 * start, and a button that passes the control's Canvas Z index to BackLayer on the LayerManager
 * held in Tag.
 */
namespace Broker
{
	using System;
  using System.ComponentModel;
	using System.Windows;
	using System.Windows.Controls;
	using BrokerDataClasses;

	public partial class testG12 : UserControl
	{
		public testG12()
		{
			this.InitializeComponent();

      gridControl1.ItemsSource = new BindingList<test2>();
      (gridControl1.ItemsSource as IBindingList).AddNew();
      (gridControl1.ItemsSource as IBindingList).AddNew();

		}

		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
      gridControl1.Focus();
		}


    private void button1_Click(object sender, RoutedEventArgs e)
    {
      (this.Tag as LayerManager).BackLayer(Canvas.GetZIndex(this));
    }
	}

  public class test2
  {
    public String Name { get; set; }

  }
}
