using System.Collections.Generic;

namespace BrokerDataClasses
{
    /// <summary>
    /// Настройки профиля пользователя в памяти, по номеру настройки. Таблицы, где профиль хранится, в репозитории нет:
    /// Load начинает с пустого набора, save у ApplyProperties ничего не записывает.
    /// </summary>
    public static partial class PropertiesData
    {
        public static Dictionary<int, string> Values { get; } = new Dictionary<int, string>();

        public static void Load()
        {
            Values.Clear();
        }

        /// <summary>Записать профиль: таблицы нет, ничего не пишется (как у ApplyProperties).</summary>
        public static void Save()
        {
        }

        public static void ApplyProperties(DbProperty[] properties, bool save)
        {
            foreach (DbProperty property in properties)
            {
                Values[property.Id] = property.Value;
            }
        }
    }
}
