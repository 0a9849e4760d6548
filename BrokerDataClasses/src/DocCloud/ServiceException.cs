using System;

namespace BrokerDataClasses.DocCloud
{
    /// <summary>
    /// Облако ответило ошибкой (Success = false или код 5xx).
    /// </summary>
    public class ServiceException : Exception
    {
        public ServiceException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
