using System;
using System.Linq;
using System.Xml.Linq;
using Sector.Core;

namespace BrokerDataClasses
{
    internal static partial class DocumentXml
    {
        /// <summary>
        /// Товар (элемент с его ID в Goodys/ListGoodys) в текущем XML документа отличается от того
        /// же товара в XML последнего сохранения; без сохранения - отличается.
        /// </summary>
        public static bool IsGoodyChanged(SaveObject document, GTDGoody goody)
        {
            string current = Build(document);
            if (!States.TryGetValue(document, out SavedState state) || state.Saved == null)
                return true;
            string id = goody.ID.ToString();
            return !string.Equals(FindGoody(current, id), FindGoody(state.Saved, id), StringComparison.Ordinal);
        }

        /// <summary>
        /// Копия записи: target получает свойства, которые пишет XML записи source.
        /// </summary>
        public static void CopyTo(SaveObject source, SaveObject target)
        {
            Load(target, Build(source));
        }

        private static string FindGoody(string innerXml, string id)
        {
            XElement root = XElement.Parse("<Root>" + innerXml + "</Root>");
            XElement goody = root.Elements().Where(e => e.Name.LocalName == "Goodys" || e.Name.LocalName == "ListGoodys")
                .SelectMany(e => e.Elements())
                .FirstOrDefault(e => e.Elements().Any(c => c.Name.LocalName == "ID" && c.Value == id));
            return goody?.ToString(SaveOptions.DisableFormatting);
        }
    }
}
