/*
 * Shows a list of goods in a grid, with one checkbox that both reflects and sets the
 * gratis-delivery flag for all of them. The checkbox is checked when any good has the flag, and
 * checking or unchecking it sets the flag on every good. The fLoading flag stops the checkbox
 * update made during loading from rewriting the goods.
 */
namespace Broker {
	using System.ComponentModel;
	using System.Linq;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Data;
	using BrokerDataClasses;

	/// <summary>
	/// Логика взаимодействия для GratisDelivery.xaml
	/// </summary>
	public partial class GratisDelivery: Window {
		private bool fLoading;
		private BindingList<GTDGoody> fDataSource;

		public GratisDelivery() {
			InitializeComponent();
		}

		private void UpdateIndication() {
			// Example: with three goods of which one is flagged, the box is shown checked;
			// unchecking it then clears the flag on that good.
			bool value = fDataSource.Any(goody => goody != null && goody.g42GratisDelivery);
			cbIndication.IsChecked = value;
		}

		private void UpdateByIndication(bool value) {
			if (fLoading)
				return;
			foreach (var goody in fDataSource.Where(goody => goody != null && goody.g42GratisDelivery != value)) {
				goody.g42GratisDelivery = value;
			}
		}

		public BindingList<GTDGoody> DataSource {
			get { return fDataSource; }
			set {
				if (this.fDataSource == value)
					return;
				try
				{
					fLoading = true;
					this.fDataSource = value;
					Binding binding = new Binding()
					{
						Source = this.fDataSource,
						Mode = BindingMode.OneWay,
					};
					grid.SetBinding(DevExpress.Xpf.Grid.DataControlBase.ItemsSourceProperty, binding);
					UpdateIndication();
				}
				finally {
					// The flag is reset in finally, so a failed load still leaves the checkbox
					// able to update the goods.
					fLoading = false;
				}
			}
		}

		private void cbIndication_Checked(object sender, RoutedEventArgs e) {
			UpdateByIndication(true);
		}

		private void cbIndication_Unchecked(object sender, RoutedEventArgs e) {
			UpdateByIndication(false);
		}

		private void button1_Click(object sender, RoutedEventArgs e) {
			this.DialogResult = true;
		}
	}
}
