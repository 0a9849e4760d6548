using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace BrokerDataClasses
{
    public static partial class PropertiesData
    {
        /// <summary>
        /// Значения настроек по имени (член _PropertiesEnum); нет значения - настройка не задана.
        /// </summary>
        private static readonly Dictionary<string, object> fNamedValues = new Dictionary<string, object>();

        /// <summary>
        /// Меняет настройку с именем id: запоминает значение (null - настройка не задана) и меняет настройку
        /// AppData.Properties того же имени (в любой группе настроек).
        /// </summary>
        public static void SetValue(global::Property._PropertiesEnum id, object value)
        {
            SetNamedValue(id.ToString(), value);
        }

        public static void SetValue(BrokerDataClasses.Property._PropertiesEnum id, object value)
        {
            SetNamedValue(id.ToString(), value);
        }

        /// <summary>
        /// Заданное значение настройки с именем id; null - не задано.
        /// </summary>
        public static object GetValue(global::Property._PropertiesEnum id)
        {
            return GetNamedValue(id.ToString());
        }

        public static object GetValue(BrokerDataClasses.Property._PropertiesEnum id)
        {
            return GetNamedValue(id.ToString());
        }

        private static object GetNamedValue(string name)
        {
            return fNamedValues.TryGetValue(name, out object value) ? value : null;
        }

        private static void SetNamedValue(string name, object value)
        {
            if (value == null)
                fNamedValues.Remove(name);
            else
                fNamedValues[name] = value;
            foreach (var setting in AllSettings().Where(s => s.Property.Name == name))
            {
                setting.Property.SetValue(setting.Target, value, null);
            }
        }
    }
}
