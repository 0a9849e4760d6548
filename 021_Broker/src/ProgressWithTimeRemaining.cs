/*
 * Shows progress and remaining time on a WPF bar and text block. Refresh only stores the latest
 * values. A thread-pool timer, started by Start, pushes them to the UI every 1250 ms through the
 * dispatcher. Stop disposes the timer and pushes the values once more, so the last state is shown.
 * IsCancel is a flag that the window and the code reporting progress share.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Threading;
using BrokerDataClasses;

namespace Broker
{
    public class ProgressWithTimeRemaining : IProgressWithTimeRemaining
    {
        private readonly ProgressBar _progressBar;
        private readonly TextBlock _textBlock;

        /// <summary>
        /// Created once by Start; Stop disposes it but does not clear it, so a later Start makes no
        /// new timer.
        /// </summary>
        private Timer _timer;

        private double currentProgress;
        private TimeSpan? currentTimeSpan;

        public ProgressWithTimeRemaining(ProgressBar progressBar, TextBlock textBlock)
        {
            _progressBar = progressBar;
            _textBlock = textBlock;
        }

        private void Callback(object state)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() =>
            {
                if (_progressBar != null)
                    _progressBar.Value = currentProgress;

                if (_textBlock != null)
                {
                    string s;

                    // No estimate shows as "00:00".
                    if (currentTimeSpan == null)
                        s = "00:00";
                    else
                        s = currentTimeSpan.Value.ToString(currentTimeSpan.Value.Hours > 0 ? @"hh\:mm\:ss" : @"mm\:ss");

                    _textBlock.Text = "Осталось: " + s;

                    Console.WriteLine($"{currentProgress} - {s}");
                }
            }));
        }

        public void Start()
        {
            if (_timer == null)
                _timer = new Timer(Callback, null, TimeSpan.Zero, TimeSpan.FromMilliseconds(1250));
        }

        public void Refresh(double percent, TimeSpan? timeRemaining)
        {
            currentProgress = percent;
            currentTimeSpan = timeRemaining;
        }

        public void Stop()
        {
            _timer?.Dispose();
            // Called directly so the final values reach the UI even between timer ticks.
            Callback(null);
        }

        public bool IsCancel { get; set; }
    }
}
