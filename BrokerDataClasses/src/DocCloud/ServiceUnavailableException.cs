/*
 * Thrown by CloudApiClient.Check for HTTP 502, 503 and 504; the message carries the status code.
 */
using System;

namespace BrokerDataClasses.DocCloud
{
    /// <summary>
    /// Облако временно недоступно (код 502, 503, 504).
    /// </summary>
    public class ServiceUnavailableException : Exception
    {
        public ServiceUnavailableException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
