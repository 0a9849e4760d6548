/*
 * Plain text prompt: the caller may preset Value, shows the dialog, and reads the edited text back
 * after it returns true.
 */
using System.Windows;
using System.Windows.Controls;

namespace Broker
{
	/// <summary>
	/// Логика взаимодействия для CreateTemplateWindow.xaml
	/// </summary>
	public partial class CreateTemplateWindow : Window
	{
		public CreateTemplateWindow()
		{
			InitializeComponent();
		}

		private void bCancel_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = false;

		}

		private void bOK_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = true;
		}

		public string Value
		{
			get { return eValue.Text; }
			set { eValue.Text = value; }
		}
	}
}
