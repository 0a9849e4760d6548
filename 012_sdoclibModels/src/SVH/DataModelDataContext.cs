/*
 * LINQ to SQL context for the broker_ts database that exposes the SVH table. All constructors
 * share one attribute-based mapping source unless a caller passes their own.
 */
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Data;
using System.Linq.Expressions;

namespace sdoc_lib.Models.SVH
{
	[global::System.Data.Linq.Mapping.DatabaseAttribute(Name="broker_ts")]
	public class DataModelDataContext : System.Data.Linq.DataContext
	{
		/// <summary>
		/// Builds the table and column mapping from the attributes on the entity classes; created
		/// once and shared by all instances.
		/// </summary>
		private static System.Data.Linq.Mapping.MappingSource mappingSource = new AttributeMappingSource();

		/// <summary>
		/// Takes its connection string from the project settings.
		/// </summary>
		public DataModelDataContext() :
				base(global::sdoc_lib.Properties.Settings.Default.broker_tsConnectionString2, mappingSource)
		{
		}

		public DataModelDataContext(string connection) :
				base(connection, mappingSource)
		{
		}

		public DataModelDataContext(System.Data.IDbConnection connection) :
				base(connection, mappingSource)
		{
		}

		public DataModelDataContext(string connection, System.Data.Linq.Mapping.MappingSource mappingSource) :
				base(connection, mappingSource)
		{
		}

		public DataModelDataContext(System.Data.IDbConnection connection, System.Data.Linq.Mapping.MappingSource mappingSource) :
				base(connection, mappingSource)
		{
		}

		/// <summary>
		/// Returns a new Table&lt;SVH&gt; on each access; queries and inserts through it are
		/// tracked by this context until SubmitChanges.
		/// </summary>
		public System.Data.Linq.Table<SVH> SVH
		{
			get
			{
				return this.GetTable<SVH>();
			}
		}
	}
}
