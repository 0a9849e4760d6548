using System;
using System.ComponentModel;

namespace BrokerDataClasses
{
    /// <summary>
    /// Подписи значений перечислений.
    /// </summary>
    public static partial class EnumHelper
    {
        /// <summary>
        /// Текст атрибута [Description] значения, иначе его имя.
        /// </summary>
        public static string GetEnumDescription(Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            var attribute = field == null ? null : (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
            return attribute == null ? value.ToString() : attribute.Description;
        }
    }
}
