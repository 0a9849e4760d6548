using System;

namespace BrokerDataClasses
{
    /// <summary>
    /// Отмечает статический класс функции контроля электронной копии (ID, Code, Message, CriticalLevel, Exec).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ELFunctionAttribute : Attribute
    {
    }
}
