/*
 * Reads every non-deleted StatementDocs row that has XML and rebuilds each one through
 * StatementDoc.FromXml. StatementDocNames collects the column 7 document names from the result.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using Sector.Core;

namespace BrokerDataClasses.Statement
{
    /// <summary>
    /// Заявления, уже сохранённые в базе: их графы 11 и 12 предлагаются в выпадающих списках формы.
    /// </summary>
    public static class Catalog
    {
        public static List<StatementDoc> GetItems()
        {
            List<StatementDoc> items = new List<StatementDoc>();
            // Runs on the shared MSSQLUtils connection, so that connection must already be open;
            // the query skips rows with null XmlProperties.
            using (SqlCommand command = new SqlCommand("select [XmlProperties] from [StatementDocs] where [IsDeleted] = 0 and [XmlProperties] is not null", MSSQLUtils.Connection))
            using (SqlDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    // If one row holds malformed XML, FromXml throws and no list is returned.
                    items.Add(StatementDoc.FromXml(reader.GetString(0)));
                }
            }
            return items;
        }
    }
}
