/*
 * Adds a captioned constructor with an optional percent label, and a CloseInterval that closes the
 * window on its own. The caption constructor reuses the main constructor's layout and appends the
 * label to its StackPanel, which it updates from the bar's ValueChanged. Setting CloseInterval
 * replaces any earlier timer. The new timer starts at once if the window is visible, or when it
 * loads, and stops when the window closes.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace CommonLib
{
    public partial class ProgressWindow
    {
        private DispatcherTimer fCloseTimer;
        private TimeSpan fCloseInterval;

        /// <summary>
        /// Окно хода с заголовком caption; display_numbers - над полосой показывается процент хода.
        /// </summary>
        public ProgressWindow(string caption, bool display_numbers)
            : this(false, string.Empty)
        {
            Title = caption;
            if (display_numbers)
            {
                // "{0:0}" rounds to a whole number, so 42.6 shows "43%". The label stays empty
                // until the value first changes.
                fBar.ValueChanged += (s, e) => fPercent.Text = string.Format("{0:0}%", e.NewValue);
                ((System.Windows.Controls.StackPanel)Content).Children.Add(fPercent);
            }
        }

        /// <summary>
        /// The field initialiser runs before the constructor body, so the label exists when it is
        /// added there. Appended after the bar, it shows beneath it.
        /// </summary>
        private readonly System.Windows.Controls.TextBlock fPercent = new System.Windows.Controls.TextBlock { Margin = new Thickness(10, 0, 10, 10), HorizontalAlignment = HorizontalAlignment.Center };

        /// <summary>
        /// Окно закрывается само, если его не закрыли за это время после показа (TimeSpan.Zero - не закрывается).
        /// </summary>
        public TimeSpan CloseInterval
        {
            get { return fCloseInterval; }
            set
            {
                fCloseInterval = value;
                // Dropping the old timer first means only the latest interval can fire.
                fCloseTimer?.Stop();
                fCloseTimer = null;
                if (value <= TimeSpan.Zero)
                    return;
                fCloseTimer = new DispatcherTimer { Interval = value };
                fCloseTimer.Tick += (s, e) =>
                {
                    // The timer stops before Close, so the tick fires only once.
                    fCloseTimer.Stop();
                    Close();
                };
                if (IsVisible)
                    fCloseTimer.Start();
                else
                    Loaded += (s, e) => fCloseTimer?.Start();
                // Each set adds another Loaded and Closed handler. They read the field, so they
                // act on whichever timer is current.
                Closed += (s, e) => fCloseTimer?.Stop();
            }
        }
    }
}
