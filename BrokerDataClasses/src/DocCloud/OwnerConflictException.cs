using System;

namespace BrokerDataClasses.DocCloud
{
    /// <summary>
    /// Документ в облаке принадлежит другой организации (код 409).
    /// </summary>
    public class OwnerConflictException : Exception
    {
        public OwnerConflictException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
