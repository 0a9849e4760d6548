using System;

namespace BrokerDataClasses.Personalization
{
    /// <summary>
    /// Неверный PIN-код пользователя удалённого входа.
    /// </summary>
    public class InvalidPinCodeException : Exception
    {
        public InvalidPinCodeException()
            : base("Неверный PIN-код")
        {
        }
    }
}
