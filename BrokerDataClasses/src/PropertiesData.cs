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
        public static Dictionary<int, string> Values { get; } = new Dictionary<int, string>();

        /// <summary>Прочитать профиль вошедшего пользователя и разложить его по настройкам.</summary>
        public static void Load()
        {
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
                Values[property.Id] = property.Value;
            }
            foreach (KeyValuePair<int, PropertyInfo> setting in Settings())
            {
                if (!Values.TryGetValue(setting.Key, out string value))
                    continue;
                try
                {
                    setting.Value.SetValue(null, value == null ? null : TypeDescriptor.GetConverter(setting.Value.PropertyType).ConvertFromInvariantString(value), null);
                }
                catch (Exception)
                {
                    // Значение, которое не читается в тип настройки, оставляет настройку как была.
                }
            }
            if (save)
                Save();
        }

        /// <summary>Профиль в памяти вместе с текущими значениями настроек AppData.Properties.</summary>
        public static DbProperty[] Snapshot()
        {
            Dictionary<int, string> dataTypes = new Dictionary<int, string>();
            foreach (KeyValuePair<int, PropertyInfo> setting in Settings())
            {
                object value = setting.Value.GetValue(null, null);
                Values[setting.Key] = value == null ? null : TypeDescriptor.GetConverter(setting.Value.PropertyType).ConvertToInvariantString(value);
                dataTypes[setting.Key] = setting.Value.PropertyType.Name;
            }
            return Values.Select(v => new DbProperty { Id = v.Key, Value = v.Value, DataType = dataTypes.TryGetValue(v.Key, out string type) ? type : typeof(string).Name }).ToArray();
        }

        /// <summary>Настройки AppData.Properties (по группам), чьё имя есть в PropertyIdentifier, по номеру.</summary>
        private static IEnumerable<KeyValuePair<int, PropertyInfo>> Settings()
        {
            foreach (Type group in typeof(AppData.Properties).GetNestedTypes())
            {
                foreach (PropertyInfo property in group.GetProperties(BindingFlags.Public | BindingFlags.Static))
                {
                    if (property.CanRead && property.CanWrite && Enum.TryParse(property.Name, true, out PropertyIdentifier id))
                        yield return new KeyValuePair<int, PropertyInfo>((int)id, property);
                }
            }
        }
    }
}
