/*
 * Holds one error found by a check function. SetDataFromFunction fills the identifying fields (ID,
 * level, code, content, message) by reading public static properties of the function class through
 * reflection. The location fields such as GoodyNum, Component and Box are plain settable
 * properties.
 */
using System;
using System.Reflection;

namespace BrokerDataClasses
{
    /// <summary>
    /// Одна ошибка, найденная функцией контроля электронной копии.
    /// </summary>
    public class ELFunctionResult
    {
        public ELFunctionsID FunctionID { get; set; }

        public string Code { get; set; }

        public string Content { get; set; }

        public string Message { get; set; }

        public ELCriticalLevel CriticalLevel { get; set; }

        /// <summary>
        /// Элемент (поле) документа с ошибкой.
        /// </summary>
        public string Component { get; set; }

        public Box Box { get; set; }

        public int GoodyNum { get; set; }

        public bool IsListGoodys { get; set; }

        public string TNVED { get; set; }

        public string DocumentTypeName { get; set; }

        /// <summary>
        /// Берёт ID, Code, Content, Message и CriticalLevel из статических свойств класса функции.
        /// </summary>
        public void SetDataFromFunction(Type function)
        {
            // The pattern match assigns only when the property exists and holds an ELFunctionsID,
            // so a missing or differently typed ID leaves FunctionID as it was; CriticalLevel
            // below works the same way.
            if (GetStatic(function, "ID") is ELFunctionsID id)
            {
                FunctionID = id;
            }
            if (GetStatic(function, "CriticalLevel") is ELCriticalLevel level)
            {
                CriticalLevel = level;
            }
            // Unlike the enum fields, the strings are always overwritten: a missing or non-string
            // property yields null.
            Code = GetStatic(function, "Code") as string;
            Content = GetStatic(function, "Content") as string;
            Message = GetStatic(function, "Message") as string;
        }

        private static object GetStatic(Type function, string name)
        {
            // Only public static properties are found; an instance property with the same name
            // gives null.
            PropertyInfo property = function.GetProperty(name, BindingFlags.Public | BindingFlags.Static);
            return property?.GetValue(null, null);
        }
    }
}
