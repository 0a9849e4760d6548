/*
 * Shows backup progress in a window that refuses to close, with a warning, until its owner sets
 * AllowClosing to true.
 */
using System.ComponentModel;
using System.Windows;

namespace Manager.UpdBackup
{
	/// <summary>
	/// Логика взаимодействия для BackupProgressWindow.xaml
	/// </summary>
	public partial class BackupProgressWindow : Window
	{
		public BackupProgressWindow()
		{
			InitializeComponent();
		}

		public bool AllowClosing { set; get; }

		private void Window_Closing(object sender, CancelEventArgs e)
		{
			if (!AllowClosing)
			{
				MessageBox.Show(this, "Пожалуйста дождитесь завершения создания резервной копии базы данных.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
				// Closing is cancelled, so code that closes the window must set AllowClosing
				// first.
				e.Cancel = true;
			}
		}
	}
}
