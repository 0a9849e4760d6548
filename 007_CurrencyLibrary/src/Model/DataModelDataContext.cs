/*
 * Opens LINQ to SQL tables over a connection the caller supplies. It reads the table and column
 * names from the attributes on the entity classes.
 */
using System.Data;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace CurrencyLibrary.Model
{
	/// <summary>
	/// The LINQ to SQL context over the currency tables, mapped by the attributes on the entities.
	/// </summary>
	public class DataModelDataContext : DataContext
	{
		/// <summary>
		/// Mapping is read once from the attributes and shared by every context instance.
		/// </summary>
		private static MappingSource mappingSource = new AttributeMappingSource();

		/// <summary>
		/// The context works on the given connection, whose lifetime stays with the caller.
		/// </summary>
		public DataModelDataContext(IDbConnection connection) : base(connection, mappingSource)
		{
		}

		public Table<Currencies> Currencies
		{
			get
			{
				// Each property returns the context's table for that entity type, and queries
				// against it run on the context's connection.
				return this.GetTable<Currencies>();
			}
		}

		public Table<CurrencyRates> CurrencyRates
		{
			get
			{
				return this.GetTable<CurrencyRates>();
			}
		}

		public Table<CurrencyValues> CurrencyValues
		{
			get
			{
				return this.GetTable<CurrencyValues>();
			}
		}

		public Table<Languages> Languages
		{
			get
			{
				return this.GetTable<Languages>();
			}
		}

		public Table<CurrencySettings> CurrencySettings
		{
			get
			{
				return this.GetTable<CurrencySettings>();
			}
		}
	}
}
