using System;
using System.Data.SqlClient;
using Sector.Core;

namespace BrokerDataClasses
{
    public static partial class DocLocker
    {
        /// <summary>
        /// Снимает все блокировки документа, поставленные этим компьютером, под каким бы видом
        /// документа он ни был заблокирован.
        /// </summary>
        public static void Close(Guid id)
        {
            using (SqlCommand command = new SqlCommand(
                "delete from [DocLock] where [DocID] = @id and [ComputerName] = @computer",
                MSSQLUtils.Connection))
            {
                command.Parameters.AddWithValue("@id", id);
                command.Parameters.AddWithValue("@computer", Environment.MachineName);
                command.ExecuteNonQuery();
            }
        }
    }
}
