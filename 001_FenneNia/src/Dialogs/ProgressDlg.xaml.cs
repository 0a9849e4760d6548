/*
 * Runs the installation steps on a background task while showing progress, then moves the wizard
 * to the next page. InitDialog disables every navigation button, marks the installation as started
 * and starts InstallProcess on the thread pool. InstallProcess gets the step map from
 * InstallHelper.GetSteps, runs the steps one at a time in the map's order, and stops at the first
 * step that returns false. Since this loop runs off the UI thread, all progress, label and button
 * updates go through mainWindow.Dispatcher.
 */
using FenneNia.Utils;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using System.Reflection;
using System.ComponentModel;

namespace FenneNia.Dialogs
{
    public partial class ProgressDlg : UserControl, IDialogBase
    {
        readonly MainWindow mainWindow;

        public ProgressDlg(MainWindow mainWindow)
        {
            InitializeComponent();
            this.mainWindow = mainWindow;
        }

        #region IDialogBase

        public void InitDialog()
        {
            mainWindow.PrevButton.IsEnabled = false;
            mainWindow.NextButton.IsEnabled = false;
            // The steps cannot be stopped, so Cancel stays off; the exit or error page that
            // follows keeps it off.
            mainWindow.CancelButton.IsEnabled = false;
            App.IsInstallationStarted = true;
#pragma warning disable CS4014 // Так как этот вызов не ожидается, выполнение существующего метода продолжается до завершения вызова
            // The task is not awaited, so InitDialog returns at once; the continuation runs only
            // on a fault, and GetBaseException unwraps the AggregateException before it is shown.
            Task.Run(() => InstallProcess()).ContinueWith(t => App.ShowException(t.Exception.GetBaseException()), TaskContinuationOptions.OnlyOnFaulted);
#pragma warning restore CS4014 // Так как этот вызов не ожидается, выполнение существующего метода продолжается до завершения вызова
        }

        public void BackDialog()
        {
        }

        public void NextDialog()
        {
        }

        #endregion

        #region Этапы установки

        private async Task InstallProcess()
        {
            var steps = await InstallHelper.GetSteps(p => mainWindow.Dispatcher.BeginInvoke(new Action(() => ProcessProgress.Value = p)));
            // Used to find each step's 1-based position; with three steps, the second key shows
            // "Шаг 2 из 3:".
            var stepsList = steps.Keys.ToList();
            foreach (var step in steps)
            {
                var stepName = GetEnumDescription(step.Key);
                // The step's delegate is invoked, producing its task, before ExecuteStep updates
                // the labels.
                if (await ExecuteStep(step.Value.Invoke(), stepName, stepsList.IndexOf(step.Key) + 1, steps.Count) == false)
                {
                    // Returning here leaves Next disabled, so the wizard does not advance after a
                    // failed step.
                    App.ShowException(new Exception($"{"Ошибка на шаге: "}{stepName + "\r\n\r\n"}{"Установка не может быть продолжена"}"));
                    return;
                }
            }
            // Reached only after every step returned true.
            await mainWindow.Dispatcher.BeginInvoke(new Action(() =>
            {
                mainWindow.NextButton.IsEnabled = true;
                mainWindow.CreateNextDialog(mainWindow.CurrentDlg + 1);
            }));
        }

        private async Task<bool> ExecuteStep(Task<bool> task, string message, int currentStep, int stepsCount)
        {
            // Awaiting the dispatcher call makes sure the labels are set before this waits on the
            // step's task.
            await mainWindow.Dispatcher.BeginInvoke(new Action(() =>
            {
                ProcessMessage.Text = message;
                ProcessStep.Text = $"Шаг {currentStep} из {stepsCount}:";
            }));

            return await task;
        }

        #endregion

        #region Вспомогательные

        /// <summary>
        /// Finds the enum field by name and returns its Description attribute's text, or the plain
        /// name when the field has no such attribute.
        /// </summary>
        public static string GetEnumDescription(Enum value)
        {
            FieldInfo fi = value.GetType().GetField(value.ToString());

            DescriptionAttribute[] attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);

            return attributes.Length > 0 ? attributes[0].Description : value.ToString();
        }
        #endregion
    }
}
