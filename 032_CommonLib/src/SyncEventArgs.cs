/*
 * Event arguments for a sync: a step change carries a progress value and a step name, and
 * completion carries an UpdateFailureType that may be null.
 */
using Cat.Desktop.SDK.Services;
using System;

namespace CommonLib
{
    public class SyncStepChangedEventArgs : EventArgs
    {
        public int Progress { get; }
        public string Step { get; }

        public SyncStepChangedEventArgs(int progress, string step)
        {
            Progress = progress;
            Step = step;
        }
    }

    public class SyncCompletedEventArgs : EventArgs
    {
        public UpdateFailureType? UpdateFailureType { get; }

        public SyncCompletedEventArgs(UpdateFailureType? type)
        {
            UpdateFailureType = type;
        }
    }
}
