/*
 * Carries summary fields of a declaration for the registry. These are the local user, ids and
 * numbers, an execution date, direction and procedure, party names with BIN or IIN strings, the
 * kind, and a goods count with cost and weights. These totals arrive as given, and nothing here
 * checks them against the declaration.
 */
using System;

namespace Cloud.SDK.Requests
{
    public class DeclarationRegistrySaveRequest
    {
        public Guid LocalUserId { get; set; }
        public string LocalUserName { get; set; }
        public Guid DeclarationId { get; set; }
        public string RegistryNumber { get; set; }
        public string Number { get; set; }
        public bool IsVTO { get; set; }
        public DateTime ExecutionDate { get; set; }
        public string Direction { get; set; }
        public string Procedure { get; set; }
        public string ConsignorBIN { get; set; }
        public string ConsignorName { get; set; }
        public string ConsigneeBIN { get; set; }
        public string ConsigneeName { get; set; }
        public string DeclarantIIN { get; set; }
        public string DeclarantBIN { get; set; }
        public string DeclarantName { get; set; }
        public string DeclarationKind { get; set; }
        public int GoodsCount { get; set; }
        public decimal CustomsCost { get; set; }
        public decimal NetWeightQuantity { get; set; }
        public decimal GrossWeightQuantity { get; set; }
    }
}
