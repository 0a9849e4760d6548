using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using BrokerDataClasses;

namespace Broker
{
    /// <summary>
    /// The status bar's handlers (progress, SQL info, key info, zoom): the status bar of MainWindow.xaml and
    /// MainWindow.StyleConnector join them.
    /// </summary>
    public partial class MainWindow
    {
		private void progressBar_Loaded(object sender, RoutedEventArgs e)
		{
			progressBar = sender as ProgressBar;
			if (progressBar != null)
				progressBar.Visibility = Visibility.Hidden;
		}

		private void textBar_Loaded(object sender, RoutedEventArgs e)
		{
			textBar = sender as TextBlock;
			if (textBar != null)
				textBar.Visibility = Visibility.Hidden;
		}

		private void tG47RecalcInfo_Loaded(object sender, RoutedEventArgs e)
		{
			tG47RecalcInfo = sender as TextBlock;
			if (tG47RecalcInfo != null)
				tG47RecalcInfo.Text = BrokerDataClasses.Service.G47Recalc.G47RecalcStatus.LastRecalcMessage ?? "";
		}

        private void tSqlInfo_Loaded(object sender, RoutedEventArgs e)
        {
            (sender as TextBlock).Text = AppData.UserInfoForStatusbar;
        }

        private void tKeyInfo_Loaded(object sender, RoutedEventArgs e)
        {
            var run = (Run)sender;

            // Unknown workplace types fall through to the physical key display.
            switch (AppData.ActiveKey.WorkplaceType)
            {
                case Sector.Account.WorkplaceType.Physical:
                default:
                    // ToString(2) shows only the major and minor parts of the key version, for
                    // example 3.1. "N/A" is shown when no version could be read.
                    string ver = AppData.KeyVersion == null ? "N/A" : AppData.KeyVersion.ToString(2);
                    run.Text = ver;
                    if (AppData.IsActualKeyVersion)
                    {
                        run.Foreground = Brushes.Black;
                        run.ToolTip    = null;
                    }
                    else
                    {
                        run.Foreground = Brushes.Red;
                        run.ToolTip    = "Устаревшая версия ключа защиты";
                    }
                    break;

                case Sector.Account.WorkplaceType.Virtual:
                    run.Foreground = Brushes.Black;
                    run.Text       = "виртуальный";
                    run.ToolTip    = "Используется виртуальное рабочее место";
                    break;
            }
        }

        private void tKeyInfo_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // A click opens the outdated-key warning only when the key is not current. A current
            // key ignores the click.
            if (!AppData.IsActualKeyVersion)
            {
                string ver = AppData.KeyVersion == null ? "N/A" : AppData.KeyVersion.ToString(2);
                var    dlg = new CommonLib.OldKeyWarningWindow(ver)
                             {
                                Owner = this
                             };
                dlg.ShowDialog();
            }
        }

		private void bScaleAdd_Click(object sender, RoutedEventArgs e)
		{
			// The zoom steps by 0.1 and is allowed to grow only while under 200 percent. The lower
			// bound is 75 percent.
			if (ScalePersent < 200)
				ScaleFactor += 0.1;
		}

		private void bScaleMinus_Click(object sender, RoutedEventArgs e)
		{
			if (ScalePersent > 75)
				ScaleFactor -= 0.1;
		}

        private void bScale_Click(object sender, RoutedEventArgs e)
        {
            (sender as Button).ContextMenu.PlacementTarget = this;
            (sender as Button).ContextMenu.IsOpen = true;
        }

        #region MenuItem Scale

        private void menuItemScale75_Click(object sender, RoutedEventArgs e)
        {
            ScalePersent = 75;
        }

        private void menuItemScale100_Click(object sender, RoutedEventArgs e)
        {
            ScalePersent = 100;
        }

        private void menuItemScale150_Click(object sender, RoutedEventArgs e)
        {
            ScalePersent = 150;
        }

        private void menuItemScale200_Click(object sender, RoutedEventArgs e)
        {
            ScalePersent = 200;
        }

        private void menuItemAutoWidth_Click(object sender, RoutedEventArgs e)
        {
        }

        #endregion
    }
}
