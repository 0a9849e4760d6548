using System.Threading.Tasks;

namespace BrokerDataClasses
{
    public partial class AutoSaver
    {
        private volatile AutoSaverState fState;

        /// <summary>
        /// Caching, пока идёт запись, начатая ForceRun.
        /// </summary>
        public AutoSaverState State
        {
            get { return fState; }
        }

        /// <summary>
        /// Сохраняет документ сейчас, не дожидаясь срока, в фоне: возвращается сразу, State остаётся
        /// Caching до конца записи.
        /// </summary>
        public void ForceRun()
        {
            fState = AutoSaverState.Caching;
            Task.Run(() =>
            {
                try
                {
                    SaveNow();
                }
                finally
                {
                    fState = AutoSaverState.Waiting;
                }
            });
        }
    }
}
