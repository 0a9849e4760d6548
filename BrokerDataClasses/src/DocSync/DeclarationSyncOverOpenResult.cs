using System;

namespace BrokerDataClasses.DocSync
{
    /// <summary>
    /// Итог синхронизации перед открытием: отменить открытие или какую декларацию открыть.
    /// </summary>
    public class DeclarationSyncOverOpenResult
    {
        public bool CancelOpening { get; set; }

        public Guid DeclarationIdToUse { get; set; }
    }
}
