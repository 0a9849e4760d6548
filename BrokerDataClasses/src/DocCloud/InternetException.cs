using System;

namespace BrokerDataClasses.DocCloud
{
    /// <summary>
    /// Облако недоступно: нет подключения к интернету (запрос не дошёл до сервера).
    /// </summary>
    public class InternetException : Exception
    {
        public InternetException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
