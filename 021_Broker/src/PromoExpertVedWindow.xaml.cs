/*
 * Window that offers to download a distributive through IPromoService, shows its progress and
 * remaining time, then runs the installer. On load it shows the installed panel if the file was
 * already downloaded, or else the start page. bGetPromo_Click starts the progress timer and awaits
 * the service, passing it the shared ProgressWithTimeRemaining. progressBar_Completed stops the
 * timer and shows the install panel. Closing during a download sets IsCancel on that shared
 * object, stops it and waits a second before closing. If the installer cannot run, the window
 * returns to the start page so the file can be downloaded again.
 */
using System.Windows;
using BrokerDataClasses.Service;
using System.Threading.Tasks;
using BrokerDataClasses;
using System;

namespace Broker
{
    /// <summary>
    /// Логика взаимодействия для PromoExpertVedWindow.xaml
    /// </summary>
    public partial class PromoExpertVedWindow : Window
    {
        /// <summary>
        /// Shared with the promo service during a download; its IsCancel flag is the only cancel
        /// signal the window sends.
        /// </summary>
        private readonly ProgressWithTimeRemaining progressWithTimeRemaining;

        private readonly IPromoService _promoService;

        public PromoExpertVedWindow(IPromoService promoService)
        {
            InitializeComponent();

            progressWithTimeRemaining = new ProgressWithTimeRemaining(progressBar, tbTimeRemaining);

            _promoService = promoService;
        }

        /// <summary>
        /// Свернуть в панель
        /// </summary>
        private void bMinimize_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Закрыть окно
        /// </summary>
        private async void bClose_Click(object sender, RoutedEventArgs e)
        {
            // A visible loading panel is taken to mean a download is in progress, so closing needs
            // confirmation.
            if (spLoadingProgress.Visibility == Visibility.Visible)
            {
                if (MessageBox.Show("Отменить скачивание дистрибутива Sector ВЭД+", "Внимание!", MessageBoxButton.YesNo,
                        MessageBoxImage.Asterisk) == MessageBoxResult.Yes)
                {
                    progressWithTimeRemaining.IsCancel = true;
                    progressWithTimeRemaining.Stop();
                    // Leaves one second between setting IsCancel and closing the window.
                    await Task.Delay(1000);

                    Close();
                }
            }
            else
            {
                Close();
            }
        }

        /// <summary>
        /// Перетаскивание окна
        /// </summary>
        private void window_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            DragMove();
        }

        /// <summary>
        /// Окно загружено
        /// </summary>
        private void window_Loaded(object sender, RoutedEventArgs e)
        {
            // A finished earlier download skips straight to the install panel, and minimizing is
            // allowed.
            if (_promoService.CheckDistributiveDownloaded())
            {
                bMinimize.Visibility = Visibility.Visible;
                WindowHelper.InvokeTransition(
                    transitioningContentControlInstalled,0,MahApps.Metro.Controls.TransitionType.Left);
            }
            else
                OpenStartPage();
        }

        /// <summary>
        /// Открыть стартовую страницу
        /// </summary>
        void OpenStartPage()
        {
            transitioningContentControlInstalled.Visibility = Visibility.Hidden;
            bMinimize.Visibility = Visibility.Hidden;
            
            WindowHelper.InvokeTransition(
                transitioningContentControlInfo,
                milliseconds: 0,
                type: MahApps.Metro.Controls.TransitionType.Left);
            // Started 750 ms after the info panel, so the buttons come in after the text.
            WindowHelper.InvokeTransition(
                transitioningContentControlGetPromoButtons,
                milliseconds: 750,
                type: MahApps.Metro.Controls.TransitionType.Right);
        }

        /// <summary>
        /// Скачать дистрибутив
        /// </summary>
        private async void bGetPromo_Click(object sender, RoutedEventArgs e)
        {
            bMinimize.Visibility = Visibility.Visible;

            WindowHelper.InvokeTransition(
                transitioningContentControlLoadingProgress,
                milliseconds: 100,
                type: MahApps.Metro.Controls.TransitionType.Left);

            // Started before the await so the timer updates the UI throughout the download.
            progressWithTimeRemaining.Start();

            try
            {
                await _promoService.GetPromoSectorVed(progressWithTimeRemaining);
            }
            catch (Exception ex)
            {
                // On any failure the user is told, the exception is logged, and the window closes.
                MessageBox.Show("Не удалось скачать файл дистрибутива. Пожалуйста, попробуйте позднее",
                    "Внимание!", MessageBoxButton.OK, MessageBoxImage.Hand);
                GTDService.Logger.GetLogger().LogException(ex);
                Close();
            }
        }

        /// <summary>
        /// Скачивание файла завершено
        /// </summary>
        private void progressBar_Completed(object sender, RoutedEventArgs e)
        {
            // Stops the timer and pushes the final progress before the panel switch.
            progressWithTimeRemaining.Stop();

            if (this.WindowState == WindowState.Minimized)
            {
                // A minimized window is restored and centred so the finished download is visible.
                WindowState = WindowState.Normal;
                WindowHelper.Center(this, true);
            }
            Activate();
            transitioningContentControlInstalled.Visibility = Visibility.Visible;
            WindowHelper.InvokeTransition(
                transitioningContentControlInstalled,
                300,
                MahApps.Metro.Controls.TransitionType.Left);
        }

        /// <summary>
        /// Установить новую версию
        /// </summary>
        private async void bInstall_Click(object sender, RoutedEventArgs e)
        {
            // False means the downloaded file could not be run; the event is logged and the user
            // is sent back to download again.
            if (_promoService.RunSectorVedInstaller() == false)
            {
                GTDService.Logger.GetLogger().LogText("Дистрибутив программы был ранее скачан, но не найден на компьютере.\r\n\r\nОн должен быть скачан повторно.");
                OpenStartPage();
            }
            else
            {
                Close();
            }
        }

        private void Run_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Reuses the minimize handler, which ignores its arguments.
            bMinimize_Click(null, null);
        }
    }
}
