using System;
using System.Collections.Generic;
using System.Linq;
using Core;
using Sector.Core;

namespace BrokerDataClasses
{
    public partial class GTDGoody
    {
        /// <summary>
        /// Выгрузка отчёта бухгалтеру (sbuh) с маркировкой товаров: на время блока using
        /// (using (SbuhMarkingExportScope.Begin(docs)) { elDocSave.CreateDocument(docs, ...) })
        /// выгружаемые документы стоят в Core.Ambient (в том числе для вызываемого из блока кода);
        /// по окончании блока действует внешний блок или никакой.
        /// </summary>
        public sealed class SbuhMarkingExportScope
        {
            private SbuhMarkingExportScope(IEnumerable<SaveObject> documents)
            {
                Documents = documents.ToList();
            }

            /// <summary>Документы, выгружаемые в отчёт бухгалтеру.</summary>
            public IReadOnlyList<SaveObject> Documents { get; private set; }

            public static IDisposable Begin(IEnumerable<SaveObject> documents)
            {
                return Ambient.Slot<SbuhMarkingExportScope>.Begin(new SbuhMarkingExportScope(documents));
            }
        }
    }
}
