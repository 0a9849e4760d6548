/*
 * Raises the bubbling Completed routed event when the progress value crosses up to Maximum.
 */
using System.Windows;
using System.Windows.Controls;

namespace CommonControl
{
    /// <summary>
    /// Progress bar that raises Completed once its Value reaches Maximum.
    /// </summary>
    public class ExProgressBar : ProgressBar
    {
        public static readonly RoutedEvent CompletedEvent = EventManager.RegisterRoutedEvent("Completed", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ExProgressBar));

        public event RoutedEventHandler Completed
        {
            add { AddHandler(CompletedEvent, value); }
            remove { RemoveHandler(CompletedEvent, value); }
        }

        protected override void OnValueChanged(double oldValue, double newValue)
        {
            base.OnValueChanged(oldValue, newValue);
            // Only an upward crossing counts: with Maximum 100, going from 90 to 100 raises it
            // once, staying at 100 does not, and a later rise from below raises it again.
            if (oldValue < Maximum && newValue >= Maximum)
            {
                RaiseEvent(new RoutedEventArgs(CompletedEvent, this));
            }
        }
    }
}
