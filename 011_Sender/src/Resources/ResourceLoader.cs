/*
 * Reads an embedded resource from this assembly into a byte array; the lookup name is the given
 * name with Sender.Resources. in front, so callers pass any subfolder and extension parts.
 */
using System.IO;
using System.Reflection;

namespace Sender.Resources {
    public class ResourceLoader {
        public static byte[] Load(string templateName) {
            var resourceName = "Sender.Resources." + templateName;
            using (var manifestResourceStream = typeof(ResourceLoader).Assembly.GetManifestResourceStream(resourceName))
            using (var memoryStream = new MemoryStream()) {
                manifestResourceStream.CopyTo(memoryStream);
                return memoryStream.ToArray();
            }
        }
    }
}
