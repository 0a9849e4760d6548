/*
 * Looks up a declaration's correction document in the local KDT table and permanently deletes
 * correction records from that same table.
 */
using System;
using System.Threading.Tasks;

namespace BrokerDataClasses.KDTKTS
{
    public partial class KDTKTS
    {
        /// <summary>
        /// КДТ декларации в локальной базе (таблица KDT, последняя неудалённая).
        /// </summary>
        public static async Task<KDTLocalInfo> GetKDTLocalInfo(Guid declarationId)
        {
            Guid? id = await LocalInfoSql.FindByDeclaration("KDT", "OwnerType", declarationId);
            // With no match, Exists is false and Id is Guid.Empty, so callers should check Exists
            // before using Id.
            return new KDTLocalInfo { Exists = id.HasValue, Id = id ?? Guid.Empty };
        }

        public static void DeleteKDTKTSFromDB(Guid id)
        {
            TrashSql.Execute(TrashSql.Delete, "KDT", id);
        }
    }
}
