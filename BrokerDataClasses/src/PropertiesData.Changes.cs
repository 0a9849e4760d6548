using System.Collections.Generic;
using System.Linq;

namespace BrokerDataClasses
{
    public static partial class PropertiesData
    {
        private static Dictionary<int, string> fUnchanged = new Dictionary<int, string>();

        /// <summary>
        /// Номера настроек профиля, значение которых изменилось после последнего ResetChanged.
        /// </summary>
        public static IEnumerable<int> Changed
        {
            get
            {
                return Snapshot().Where(p => !fUnchanged.TryGetValue(p.Id, out string value) || value != p.Value).Select(p => p.Id).ToList();
            }
        }

        /// <summary>
        /// Текущие значения настроек считаются неизменёнными.
        /// </summary>
        public static void ResetChanged()
        {
            fUnchanged = Snapshot().ToDictionary(p => p.Id, p => p.Value);
        }
    }
}
