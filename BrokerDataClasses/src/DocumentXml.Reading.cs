using System;

namespace BrokerDataClasses
{
    internal static partial class DocumentXml
    {
        /// <summary>
        /// Идёт чтение документа из XML (Load): создаваемые объекты заполняет XML.
        /// </summary>
        [ThreadStatic]
        public static bool IsReading;
    }
}
