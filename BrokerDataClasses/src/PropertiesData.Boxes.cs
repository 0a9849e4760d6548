using System;
using System.Reflection;

namespace BrokerDataClasses
{
    public static partial class PropertiesData
    {
        /// <summary>
        /// Меняет настройку AppData.Properties с именем id (в любой группе настроек).
        /// </summary>
        public static void SetValue(global::Property._PropertiesEnum id, object value)
        {
            string name = id.ToString();
            foreach (Type group in typeof(AppData.Properties).GetNestedTypes())
            {
                PropertyInfo property = group.GetProperty(name, BindingFlags.Public | BindingFlags.Static);
                if (property != null && property.CanWrite)
                {
                    property.SetValue(null, value, null);
                }
            }
        }
    }
}
