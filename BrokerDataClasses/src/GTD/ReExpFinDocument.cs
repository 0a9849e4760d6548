/*
 * Holds the presenting date of a financial document. The second constructor links the record to
 * its owning document through MainObject.
 */
using System;
using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Финансовый документ графы 28 (реэкспорт): дата представления.
    /// </summary>
    public class ReExpFinDocument : SaveObject
    {
        public ReExpFinDocument()
        {
        }

        public ReExpFinDocument(BrokerSaveObject mainObject)
        {
            MainObject = mainObject;
        }

        public DateTime PresentingDate { get; set; }
    }
}
