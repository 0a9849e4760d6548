/*
 * LINQ to SQL context for the broker_ts database that exposes the TDTransport table for querying,
 * inserting and deleting. Each constructor passes the shared attribute-based mapping source unless
 * the caller supplies one.
 */
using System.Data;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Data.SqlClient;

namespace sdoc_lib.Models.TDTRANSPORT
{
    [Database(Name = "broker_ts")]
    public class DataModelDataContext : DataContext
    {
        public DataModelDataContext()
            : base(Properties.Settings.Default.broker_tsConnectionString2, mappingSource)
        {
        }

        public DataModelDataContext(string connection) :
                base(connection, mappingSource)
        {
            
        }

        public DataModelDataContext(IDbConnection connection) :
                base(connection, mappingSource)
        {
        }

        public DataModelDataContext(string connection, MappingSource mappingSource) :
                base(connection, mappingSource)
        {
        }

        public DataModelDataContext(IDbConnection connection, MappingSource mappingSource) :
                base(connection, mappingSource)
        {
        }

        public Table<TDTransport> TDTransport
        {
            get
            {
                return this.GetTable<TDTransport>();
            }
        }

        /// <summary>
        /// Static, so it is set before any constructor runs, and one instance reads the Table and
        /// Column attributes for all contexts.
        /// </summary>
        private static MappingSource mappingSource = new AttributeMappingSource();
    }
}
