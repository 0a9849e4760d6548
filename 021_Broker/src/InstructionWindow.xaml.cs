using System;
using System.Windows;
using System.Windows.Input;

namespace Broker
{
	/// <summary>
	/// Interaction logic for InstructionWindow.xaml
	/// </summary>
	public partial class InstructionWindow : Window
	{
		#region Конструктор

		/// <summary>Окно с инстркуцией по работе с программой Обработка ДТ.</summary>
		public InstructionWindow()
		{
			InitializeComponent();
		}

		#endregion

    public void Navigate(string path)
    {
      // path must be an absolute local path, and the part after # selects the bookmark on the
      // page.
      Uri url = new Uri("file://"+path, UriKind.Absolute);
      webBrowser1.Navigate(url);
    }

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// Focus goes to the browser so that it can be scrolled with the keyboard at once.
			webBrowser1.Focus();
		}

		/// <summary>
		/// PreviewKeyUp catches Escape before the browser handles it, so Escape always closes the
		/// window.
		/// </summary>
		private void Window_PreviewKeyUp(object sender, KeyEventArgs e)
		{
			if (e.Key==Key.Escape)
			{
				Close();
			}
		}
	}
}
