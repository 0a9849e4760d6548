/*
 * Reads and writes the shadow-recalc JSON files through one shared settings object, so files
 * written here read back with the same enum names and object handling.
 */
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace BrokerDataClasses.Service.G47Recalc.Shadow
{
    /// <summary>
    /// Файлы JSON теневого пересчёта (задание, журнал, настройки, итог); перечисления пишутся именами.
    /// </summary>
    public static class G47ShadowJson
    {
        /// <summary>
        /// Reuse fills lists already created by a constructor, such as the get-only Diffs and Daily
        /// lists, instead of replacing them.
        /// </summary>
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            Formatting = Formatting.Indented,
            Converters = { new StringEnumConverter() },
            ObjectCreationHandling = ObjectCreationHandling.Reuse
        };

        public static T Read<T>(string path)
        {
            return JsonConvert.DeserializeObject<T>(File.ReadAllText(path, Encoding.UTF8), Settings);
        }

        public static void Write<T>(string path, T value)
        {
            // UTF8Encoding(false) writes the file without a BOM.
            File.WriteAllText(path, JsonConvert.SerializeObject(value, Settings), new UTF8Encoding(false));
        }
    }
}
