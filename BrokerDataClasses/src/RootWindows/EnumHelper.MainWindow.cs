using System;
using System.Collections.Generic;
using System.Linq;

namespace BrokerDataClasses
{
    public static partial class EnumHelper
    {
        /// <summary>
        /// Значения перечисления по порядку, каждое с его отображаемым именем ([Description], иначе имя).
        /// </summary>
        public static List<EnumValueItem> GetEnumValuesWithDisplayNames(Type enumType)
        {
            return Enum.GetValues(enumType).Cast<Enum>()
                .Select(v => new EnumValueItem(v, GetEnumDescription(v)))
                .ToList();
        }
    }
}
