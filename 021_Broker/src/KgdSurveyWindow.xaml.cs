/*
 * Offers a survey each time ShowIfNeeded is called, as long as the survey is still current and the
 * user has not opted out in the saved tips settings. ShowIfNeeded checks both conditions, then
 * opens the window modally. The open button launches the survey in the default browser. Closing
 * the window by any route saves the opt-out if its checkbox is ticked.
 */
using System;
using System.Diagnostics;
using System.Windows;
using BrokerDataClasses;
using static BrokerDataClasses.AppData.Properties;
using static BrokerDataClasses.Service.GTDService;

namespace Broker
{
    public partial class KgdSurveyWindow : Window
    {
        /// <summary>
        /// The short link is what the browser is asked to open; the direct address is shown only as
        /// text, when that launch fails.
        /// </summary>
        const string SURVEY_URL = "https://short.example/survey";
        const string SURVEY_URL_DIRECT = "https://survey.example/customs";

        // Дата, после которой окно больше не показывается.
        private static readonly DateTime SurveyLastDay = new DateTime(2026, 8, 2);

        public KgdSurveyWindow()
        {
            InitializeComponent();
        }

        // Проверяет свойства и актуальность опроса, после чего открывает окно.
        public static void ShowIfNeeded(Window owner)
        {
            try
            {
                // The date check comes first, so the settings flag is not consulted once the
                // survey has ended.
                if (!IsActual())
                    return;

                if (!TipsProperty.IsKgdSurveyOfferVisible)
                    return;

                var window = new KgdSurveyWindow();
                // An owner that is null or not yet loaded is not used; the window is centred on
                // the screen instead.
                if (owner != null && owner.IsLoaded)
                    window.Owner = owner;
                else
                    window.WindowStartupLocation = WindowStartupLocation.CenterScreen;

                window.ShowDialog();
            }
            catch (Exception exc)
            {
                // Failures are only logged, so the caller carries on whether or not the window
                // could be shown.
                Logger.GetLogger().LogException(exc);
            }
        }

        // Актуально всегда - до дня окончания прикрепления опросника.
        // После этой даты окно больше не предлагается к показу.
        private static bool IsActual()
        {
            // The comparison is by calendar day, so the window is still offered for the whole of
            // the last day.
            return DateTime.Today <= SurveyLastDay;
        }

        private void bOpenSurvey_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // UseShellExecute = true makes the operating system open the address with its
                // default handler.
                Process.Start(new ProcessStartInfo(SURVEY_URL) { UseShellExecute = true });
            }
            catch (Exception exc)
            {
                Logger.GetLogger().LogException(exc);
                MessageBox.Show(this,
                    "Не удалось открыть ссылку в браузере. Скопируйте адрес опроса вручную:" +
                    Environment.NewLine + SURVEY_URL_DIRECT,
                    "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                // On failure the window stays open, so the user can copy the address or close it
                // themselves.
                return;
            }

            Close();
        }

        private void bClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Runs after every close, whether from either button or the title bar; an unticked
            // checkbox leaves the setting as it was.
            if (cbDontShowAgain.IsChecked != true)
                return;

            try
            {
                TipsProperty.IsKgdSurveyOfferVisible = false;
                // Once saved, later ShowIfNeeded calls stop at the settings check; a failed save
                // is only logged.
                PropertiesData.Save();
            }
            catch (Exception exc)
            {
                Logger.GetLogger().LogException(exc);
            }
        }
    }
}
