/*
 * Holds one row of the cloud declaration list as plain settable properties, with no logic.
 */
using System;

namespace BrokerDataClasses.DocCloud.Models
{
    /// <summary>
    /// Строка списка деклараций в облаке (заголовок декларации).
    /// </summary>
    public class GTDHeader
    {
        public Guid Id { get; set; }

        public string Number { get; set; }

        public string RegistrationNumber { get; set; }

        public DateTime ExecutionDate { get; set; }

        public string CustomsProcedure { get; set; }

        public string ConsignorName { get; set; }

        public string ConsigneeName { get; set; }

        public string DeclarantName { get; set; }

        public string GoodsDescription { get; set; }

        public int GoodsCount { get; set; }

        /// <summary>
        /// The declaration's cloud version number, the kind of value that
        /// CloudService.LoadDeclaration takes to fetch a specific version.
        /// </summary>
        public int Version { get; set; }
    }
}
