using System;

namespace BrokerDataClasses.DocCloud
{
    /// <summary>
    /// Облако не ответило за отведённое время.
    /// </summary>
    public class ServiceTimeoutException : TimeoutException
    {
        public ServiceTimeoutException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
