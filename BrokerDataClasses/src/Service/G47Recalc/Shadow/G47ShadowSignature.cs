using System;
using System.ComponentModel;
using System.Reflection;

namespace BrokerDataClasses.Service.G47Recalc.Shadow
{
    /// <summary>
    /// Подписи ошибок сверки.
    /// </summary>
    public static class G47ShadowSignature
    {
        /// <summary>
        /// Текст значения перечисления в подписи: его Description, иначе имя.
        /// </summary>
        public static string EnumValue(Enum value)
        {
            FieldInfo field = value.GetType().GetField(value.ToString());
            DescriptionAttribute description = field == null ? null : field.GetCustomAttribute<DescriptionAttribute>();
            return description == null ? value.ToString() : description.Description;
        }
    }
}
