/*
 * Declares the LINQ to SQL context for the broker_ts database, exposing the Filials and
 * ParticipantsVED tables that the participant data manager queries and writes. The parameterless
 * constructor reads its connection string from application settings; the other constructors take a
 * connection string or an open connection.
 */
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Data;

namespace sdoc_lib.Models.PARTICIPANTSVED
{
	[global::System.Data.Linq.Mapping.DatabaseAttribute(Name="broker_ts")]
	public class DataModelDataContext : System.Data.Linq.DataContext
	{
		
		/// <summary>
		/// One attribute-based mapping, built once and shared by all instances of this context.
		/// </summary>
		private static System.Data.Linq.Mapping.MappingSource mappingSource = new AttributeMappingSource();
		
		public DataModelDataContext() : 
				base(global::sdoc_lib.Properties.Settings.Default.broker_tsConnectionString1, mappingSource)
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
		
		public System.Data.Linq.Table<Filials> Filials
		{
			get
			{
				return this.GetTable<Filials>();
			}
		}
		
		public System.Data.Linq.Table<ParticipantsVED> ParticipantsVED
		{
			get
			{
				return this.GetTable<ParticipantsVED>();
			}
		}
	}
}
