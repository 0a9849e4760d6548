using System;
using BrokerDataClasses.DocSync;

namespace BrokerDataClasses.DocCloud
{
    /// <summary>
    /// Состояние синхронизации, для которого у действия нет ветки.
    /// </summary>
    public class UnexpectedDeclarationSyncStateException : Exception
    {
        public UnexpectedDeclarationSyncStateException(DeclarationSyncState state)
            : base($"Неожиданное состояние синхронизации декларации: {state}")
        {
            State = state;
        }

        public DeclarationSyncState State { get; }
    }
}
