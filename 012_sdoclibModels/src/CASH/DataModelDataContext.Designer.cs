#pragma warning disable 1591

namespace sdoc_lib.Models.CASH
{
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	using System.Data;
	using System.Linq.Expressions;

	[global::System.Data.Linq.Mapping.DatabaseAttribute(Name="broker_ts")]
	public partial class DataModelDataContext : System.Data.Linq.DataContext
	{
		
		private static System.Data.Linq.Mapping.MappingSource mappingSource = new AttributeMappingSource();
		
		partial void OnCreated();
		
    #region Конструкторы
		public DataModelDataContext() : 
				base(global::sdoc_lib.Properties.Settings.Default.broker_tsConnectionString2, mappingSource)
		{
			OnCreated();
		}
		
		public DataModelDataContext(string connection) : 
				base(connection, mappingSource)
		{
			OnCreated();
		}
		
		public DataModelDataContext(System.Data.IDbConnection connection) : 
				base(connection, mappingSource)
		{
			OnCreated();
		}
		
		public DataModelDataContext(string connection, System.Data.Linq.Mapping.MappingSource mappingSource) : 
				base(connection, mappingSource)
		{
			OnCreated();
		}
		
		public DataModelDataContext(System.Data.IDbConnection connection, System.Data.Linq.Mapping.MappingSource mappingSource) : 
				base(connection, mappingSource)
		{
			OnCreated();
		}
    #endregion
		
		public System.Data.Linq.Table<ActDoc> ActDoc
		{
			get
			{
				return this.GetTable<ActDoc>();
			}
		}
		
		public System.Data.Linq.Table<ActPrice> ActPrice
		{
			get
			{
				return this.GetTable<ActPrice>();
			}
		}
		
		public System.Data.Linq.Table<ActService> ActService
		{
			get
			{
				return this.GetTable<ActService>();
			}
		}
	}
}
#pragma warning restore 1591
