using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Графа 31.10 в редакции R2: владелец, признак "маркировка после производителя" и отметка
    /// о неэкспорте кодов.
    /// </summary>
    public partial class G31_10 : SaveObject
    {
        /// <summary>Код признака маркировки ("ПВ" - маркировка после производителя).</summary>
        public string CIMMarkingCode { get; set; }

        public bool NotExport { get; set; }

        public partial class CIMRange : SaveObject
        {
            public CIMRange()
            {
            }

            public CIMRange(G31_10 owner)
            {
                MainObject = owner;
            }
        }
    }
}
