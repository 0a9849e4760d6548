/*
 * Holds the DTS key and finds the DTS that belongs to a declaration in the local database.
 */
using System;
using System.Threading.Tasks;

namespace BrokerDataClasses.DTS
{
    public partial class DTS
    {
        [Sector.Core.NeedSave]
        public Guid ID { get; set; }

        /// <summary>
        /// ДТС декларации в локальной базе (последняя неудалённая).
        /// </summary>
        public static async Task<DTSLocalInfo> GetDTSLocalInfo(Guid declarationId)
        {
            Guid? id = await LocalInfoSql.FindByDeclaration("DTS", "Owner", declarationId);
            // When no DTS is found, the result has Exists false and Id Guid.Empty.
            return new DTSLocalInfo { Exists = id.HasValue, Id = id ?? Guid.Empty };
        }
    }
}
