using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Sector.Core;

namespace BrokerDataClasses
{
    public partial class GTD
    {
        /// <summary>
        /// ДТ выпущена таможней (ставится ДТ в реестре при переносе в свои).
        /// </summary>
        public bool Released { get; set; }

        /// <summary>
        /// Переводит строку ДТ в базе на новый ID (признаки синхронизации строки остаются при ней); сам документ ID не меняет.
        /// </summary>
        public Task ChangeId(Guid newId)
        {
            Guid oldId = ID;
            return Task.Run(() => MSSQLUtils.ExecuteNonQuery("update GTD set ID = @NewID where ID = @ID",
                new Dictionary<string, object> { { "@NewID", newId }, { "@ID", oldId } }));
        }
    }
}
