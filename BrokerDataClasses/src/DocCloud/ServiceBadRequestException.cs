using System;

namespace BrokerDataClasses.DocCloud
{
    /// <summary>
    /// Облако отклонило запрос (код 400): неверные данные или устаревшая версия документа.
    /// </summary>
    public class ServiceBadRequestException : Exception
    {
        public ServiceBadRequestException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
