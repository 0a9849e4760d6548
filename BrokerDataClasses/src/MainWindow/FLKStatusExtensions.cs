namespace BrokerDataClasses
{
    /// <summary>
    /// The FLK result status as the criticality of the electronic-copy checks (ExecFLK joins both lists).
    /// </summary>
    public static class FLKStatusExtensions
    {
        /// <summary>
        /// Warning, Error and CrashError keep their level; the other statuses (no error) become Debug.
        /// </summary>
        public static ELCriticalLevel ConvertStatusToCriticalLevel(this FLKStatus status)
        {
            switch (status)
            {
                case FLKStatus.Warning:
                    return ELCriticalLevel.Warning;
                case FLKStatus.Error:
                    return ELCriticalLevel.Error;
                case FLKStatus.CrashError:
                    return ELCriticalLevel.FatalError;
                default:
                    return ELCriticalLevel.Debug;
            }
        }
    }
}
