/*
 * Checks that a registration number is unused by counting rows of the GTD table with that Num over
 * the shared connection.
 */
using System.Data.SqlClient;
using Sector.Core;

namespace BrokerDataClasses
{
    public partial class GTD
    {
        /// <summary>
        /// В базе нет декларации с регистрационным номером num.
        /// </summary>
        public static bool CheckNumUnique(string num)
        {
            using (SqlCommand command = new SqlCommand("select count(*) from [GTD] where [Num] = @Num", MSSQLUtils.Connection))
            {
                // A null number is sent as an empty string, so it is checked against rows whose
                // Num is empty.
                command.Parameters.AddWithValue("@Num", num ?? "");
                return System.Convert.ToInt32(command.ExecuteScalar()) == 0;
            }
        }
    }
}
