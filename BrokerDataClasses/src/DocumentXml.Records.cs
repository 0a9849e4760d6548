using Sector.Core;

namespace BrokerDataClasses
{
    internal static partial class DocumentXml
    {
        /// <summary>
        /// Копия записи: target получает свойства, которые пишет XML записи source.
        /// </summary>
        public static void CopyTo(SaveObject source, SaveObject target)
        {
            Load(target, Build(source));
        }
    }
}
