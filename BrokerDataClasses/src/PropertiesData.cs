/*
 * Keeps the logged-in user's settings profile in Values, keyed by setting number, and moves it
 * between the Properties table and the writable properties of AppData.Properties. Load reads the
 * user's preset rows and hands them to ApplyProperties, which stores them and converts each string
 * into the type of the matching setting. Snapshot goes the other way, turning current setting
 * values into invariant strings, and Save writes that snapshot row by row.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using Cloud.Dto;

namespace BrokerDataClasses
{
    /// <summary>
    /// Профиль настроек пользователя по номеру настройки (PropertyIdentifier). Хранится в базе программы,
    /// в [dbo].[Properties] под профилем пользователя (users.PropertyPresetID). Настройки AppData.Properties
    /// с именем из PropertyIdentifier входят в профиль под этим номером.
    /// </summary>
    public static partial class PropertiesData
    {
        /// <summary>
        /// Maps a setting number to its invariant string value, or null. It also keeps numbers that
        /// match no current setting, and Snapshot returns those too.
        /// </summary>
        public static Dictionary<int, string> Values { get; } = new Dictionary<int, string>();

        /// <summary>Прочитать профиль вошедшего пользователя и разложить его по настройкам.</summary>
        public static void Load()
        {
            // Clearing first stops values of a previously loaded profile from surviving. A user
            // with no preset yields no rows, so no setting changes.
            Values.Clear();
            List<DbProperty> properties = new List<DbProperty>();
            using (SqlCommand command = new SqlCommand("select p.[PropertyID], p.[Value], p.[DataType] from [dbo].[Properties] p join [dbo].[users] u on u.[PropertyPresetID] = p.[PresetID] where u.[ID] = @user", AppData.Connection))
            {
                command.Parameters.AddWithValue("@user", AppData.UserID);
                using (SqlDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        properties.Add(new DbProperty { Id = reader.GetInt32(0), Value = reader.IsDBNull(1) ? null : reader.GetString(1), DataType = reader.IsDBNull(2) ? null : reader.GetString(2) });
                    }
                }
            }
            ApplyProperties(properties.ToArray(), false);
        }

        /// <summary>Записать профиль вошедшего пользователя: строка на настройку (есть - меняется, нет - добавляется); без профиля у пользователя не пишется.</summary>
        public static void Save()
        {
            foreach (DbProperty property in Snapshot())
            {
                // The update touches only this number's row in the user's preset. When no such row
                // exists, the insert adds one with the data type, and adds nothing if the user has
                // no preset. An existing row keeps its stored DataType.
                Sector.Core.MSSQLUtils.ExecuteNonQuery(
                    "update [dbo].[Properties] set [Value] = @value where [PropertyID] = @id and [PresetID] = (select [PropertyPresetID] from [dbo].[users] where [ID] = @user)\r\n" +
                    "if @@ROWCOUNT = 0 insert [dbo].[Properties]([PropertyID], [PresetID], [Value], [DataType]) select @id, [PropertyPresetID], @value, @dataType from [dbo].[users] where [ID] = @user and [PropertyPresetID] is not null",
                    new Dictionary<string, object> { { "@id", property.Id }, { "@value", property.Value }, { "@dataType", property.DataType }, { "@user", AppData.UserID } });
            }
        }

        public static void ApplyProperties(DbProperty[] properties, bool save)
        {
            foreach (DbProperty property in properties)
            {
                // A later entry with the same Id replaces an earlier one.
                Values[property.Id] = property.Value;
            }
            foreach (var setting in Settings())
            {
                // Settings without a stored value keep their current value.
                if (!Values.TryGetValue(setting.Key, out string value))
                    continue;
                try
                {
                    // A null value is written as null. Otherwise the property type's converter
                    // parses the string, so "5" for an Int32 setting becomes 5.
                    setting.Value.Property.SetValue(setting.Value.Target, value == null ? null : TypeDescriptor.GetConverter(setting.Value.Property.PropertyType).ConvertFromInvariantString(value), null);
                }
                catch (Exception)
                {
                    // Значение, которое не читается в тип настройки, оставляет настройку как была.
                }
            }
            // With save set, Save reads every setting back through Snapshot, so the written rows
            // hold the values just applied.
            if (save)
                Save();
        }

        /// <summary>Профиль в памяти вместе с текущими значениями настроек AppData.Properties.</summary>
        public static DbProperty[] Snapshot()
        {
            Dictionary<int, string> dataTypes = new Dictionary<int, string>();
            foreach (var setting in Settings())
            {
                object value = setting.Value.Property.GetValue(setting.Value.Target, null);
                Values[setting.Key] = value == null ? null : TypeDescriptor.GetConverter(setting.Value.Property.PropertyType).ConvertToInvariantString(value);
                dataTypes[setting.Key] = setting.Value.Property.PropertyType.Name;
            }
            // Entries with no matching setting get the String type name. An Int32 setting holding
            // 5 gives the row Id, "5", "Int32".
            return Values.Select(v => new DbProperty { Id = v.Key, Value = v.Value, DataType = dataTypes.TryGetValue(v.Key, out string type) ? type : typeof(string).Name }).ToArray();
        }

        /// <summary>Настройки AppData.Properties, чьё имя есть в PropertyIdentifier, по номеру.</summary>
        private static IEnumerable<KeyValuePair<int, (PropertyInfo Property, object Target)>> Settings()
        {
            foreach (var setting in AllSettings())
            {
                if (Enum.TryParse(setting.Property.Name, true, out PropertyIdentifier id))
                    yield return new KeyValuePair<int, (PropertyInfo, object)>((int)id, setting);
            }
        }

        /// <summary>
        /// Изменяемые настройки AppData.Properties: свойства групп (вложенных классов) и объектов настроек
        /// (AppData.Properties.G47...); Target - объект настроек, у свойства группы - null.
        /// </summary>
        private static IEnumerable<(PropertyInfo Property, object Target)> AllSettings()
        {
            // There are two kinds of groups. Nested types of AppData.Properties have their public
            // static properties read with a null target. Non-null objects held in its public
            // static properties have their public instance properties read on that object.
            var groups = typeof(AppData.Properties).GetNestedTypes().Select(g => (Type: g, Target: (object)null))
                .Concat(typeof(AppData.Properties).GetProperties(BindingFlags.Public | BindingFlags.Static)
                    .Select(p => p.GetValue(null, null)).Where(o => o != null).Select(o => (Type: o.GetType(), Target: o)));
            foreach (var group in groups)
            {
                foreach (PropertyInfo property in group.Type.GetProperties(BindingFlags.Public | (group.Target == null ? BindingFlags.Static : BindingFlags.Instance)))
                {
                    // Only readable, writable, non-indexed properties qualify, because both
                    // directions call GetValue and SetValue without index arguments.
                    if (property.CanRead && property.CanWrite && property.GetIndexParameters().Length == 0)
                        yield return (property, group.Target);
                }
            }
        }
    }
}
