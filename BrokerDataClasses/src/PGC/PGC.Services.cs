/*
 * Looks up a declaration's guarantee calculation in the local database and deletes a stored one by
 * key.
 */
using System;
using System.Threading.Tasks;

namespace BrokerDataClasses.PaymentGuaranteeCalculation
{
    public partial class PGC
    {
        /// <summary>
        /// РОП декларации в локальной базе (последний неудалённый).
        /// </summary>
        public static async Task<PGCLocalInfo> GetPGCLocalInfo(Guid declarationId)
        {
            Guid? id = await LocalInfoSql.FindByDeclaration("PGC", "OwnerType", declarationId);
            // When nothing is found, Exists is false and Id is Guid.Empty, so callers should test
            // Exists rather than Id.
            return new PGCLocalInfo { Exists = id.HasValue, Id = id ?? Guid.Empty };
        }

        public static void DeletePGCFromDB(Guid id)
        {
            TrashSql.Execute(TrashSql.Delete, "PGC", id);
        }
    }
}
