/*
 * Imports a collection of declarations from a file on a background task, showing progress and then
 * a per-item report. When the import finishes, the UI thread hides the progress panel, shows the
 * report grid, refreshes the owning main window and builds a summary message. The Cancel button
 * and window closing share a single flag on the progress object, and closing is refused while
 * progress is showing.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using BrokerDataClasses;
using BrokerDataClasses.Service;
using DevExpress.Xpf.Core;


namespace Broker
{
	/// <summary>
	/// Логика взаимодействия для ImportDtCollectionWindow.xaml
	/// </summary>
	public partial class ImportDtCollectionWindow : DXWindow
	{
		private readonly string file;
		private readonly int resolution;
		private readonly ProgressImportDtCollection progressImportDtCollection;

		public ImportDtCollectionWindow(string file, int resolution)
		{
			InitializeComponent();
			this.file = file;
			this.resolution = resolution;
			progressImportDtCollection = new ProgressImportDtCollection(progressBar);
		}

		public void DoImportAPM()
		{
			var task = new Task(() =>
			{
				var result = GTDService.ImportDTFromAPM(file, progressImportDtCollection, resolution);

				// The result is applied on the UI thread through the dispatcher at ApplicationIdle
				// priority. The Owner cast below requires the window's owner to be a MainWindow.
				Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle,
					new Action(() =>
					{
						gridProgress.Visibility = Visibility.Collapsed;
						gridReport.Visibility = Visibility.Visible;
						grid.ItemsSource = result;

						var mainWindow = (MainWindow)Owner;
						mainWindow.RefreshStartPageDataSource();

						// Counts every item not marked Error as loaded, including
						// NoRegistrationData. For example, 10 total with 2 errors gives "8 из 10".
						var message = string.Format("Загружено документов: {0} из {1}.", result.Count(x => x.Status != ImportDtCollectionItem.StatusEnum.Error), progressImportDtCollection.TotalCount);
						if (result.Any(x => x.Status == ImportDtCollectionItem.StatusEnum.NoRegistrationData))
						{
							message += "\r\nВ некоторых декларациях отсутствовали регистрационные данные,\r\nэто можно увидеть в каталоге деклараций в колонке \"№ (гр.А)\".";
						}
						if (result.Any(x => x.Status == ImportDtCollectionItem.StatusEnum.Error))
						{
							message += "\r\nНекоторые декларации не были загружены из-за ошибки.";
						}
						var messageImage = MessageBoxImage.Asterisk;
						// Any status other than Success adds the filter hint and switches the icon
						// to exclamation.
						if (result.Any(x => x.Status != ImportDtCollectionItem.StatusEnum.Success))
						{
							message += "\r\n\r\nОтфильтруйте таблицу по колонке \"Успешно\" для просмотра сообщений.";
							messageImage = MessageBoxImage.Exclamation;
						}
						
						DXMessageBox.Show(message, "Внимание!", MessageBoxButton.OK, messageImage);
					}));
			});
			task.Start();
		}

		private void bCancel_Click(object sender, RoutedEventArgs e)
		{
			// Only raises the flag for the import to notice; the button is disabled so the request
			// is not repeated.
			progressImportDtCollection.IsCancel = true;
			bCancel.IsEnabled = false;
		}

		private void bOK_Click(object sender, RoutedEventArgs e)
		{
			Close(); 
		}

		private void DXWindow_Closing(object sender, CancelEventArgs e)
		{
			// The window cannot close during the import; trying to close it requests cancellation
			// instead.
			if (gridProgress.Visibility == Visibility.Visible)
			{
				bCancel_Click(null, null);
				e.Cancel = true;
			}
		}
	}
}
