/*
 * Shows import progress on a WPF ProgressBar. Refresh can be called from any thread because it
 * queues the change on the application dispatcher at idle priority. IsCancel and TotalCount are
 * plain properties that callers set and read.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BrokerDataClasses;
using System.Windows.Threading;

namespace Broker
{
    public class ProgressImportDtCollection : IProgressImportDtCollection
    {
        private readonly ProgressBar progressBar;

        public ProgressImportDtCollection(ProgressBar progressBar)
        {
            this.progressBar = progressBar;
        }

        public void Refresh(int percent)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() =>
            {
                // A null bar is accepted; Refresh then does nothing visible.
                if (progressBar != null)
                    progressBar.Value = percent;
            }));
        }
        public bool IsCancel { get; set; }
        public int TotalCount { get; set; }
    }
}
