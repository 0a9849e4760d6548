/*
 * Defines a LINQ to SQL context for the broker_ts database with two mapped tables, Properties and
 * users, and their entity classes. The data manager in the same namespace pages through Properties
 * rows and joins them in memory to users by comparing PresetID with users.ID. The users setters
 * raise change notifications so the context can track edits. Properties uses plain setters and
 * declares no primary key.
 */
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Data;
using System;
using System.ComponentModel;

namespace sdoc_lib.Models.PROPERTIES
{
	[global::System.Data.Linq.Mapping.DatabaseAttribute(Name="broker_ts")]
	public class DataModelDataContext : System.Data.Linq.DataContext
	{
		
		private static System.Data.Linq.Mapping.MappingSource mappingSource = new AttributeMappingSource();
		
		/// <summary>
		/// Uses the settings entry broker_tsConnectionString, which differs from the entry the
		/// participant context uses.
		/// </summary>
		public DataModelDataContext() : 
				base(global::sdoc_lib.Properties.Settings.Default.broker_tsConnectionString, mappingSource)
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
		
		public System.Data.Linq.Table<Properties> Properties
		{
			get
			{
				return this.GetTable<Properties>();
			}
		}
		
		public System.Data.Linq.Table<users> users
		{
			get
			{
				return this.GetTable<users>();
			}
		}
	}

	/// <summary>
	/// No column is marked IsPrimaryKey, so LINQ to SQL treats this table as read-only: rows can be
	/// queried, but SubmitChanges cannot insert, update or delete them.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.Properties")]
	public class Properties
	{
		
		private int _PropertyID;
		
		/// <summary>
		/// Links a property row to a user; the data manager matches it against users.ID.
		/// </summary>
		private System.Guid _PresetID;
		
		private string _Value;
		
		private string _DataType;
		
		public Properties()
		{
		}
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PropertyID", DbType="Int NOT NULL")]
		public int PropertyID
		{
			get
			{
				return this._PropertyID;
			}
			set
			{
				// These setters assign only when the value differs, and they raise no events.
				if ((this._PropertyID != value))
				{
					this._PropertyID = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PresetID", DbType="UniqueIdentifier")]
		public System.Guid PresetID
		{
			get
			{
				return this._PresetID;
			}
			set
			{
				if ((this._PresetID != value))
				{
					this._PresetID = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Value", DbType="NVarChar(250)")]
		public string Value
		{
			get
			{
				return this._Value;
			}
			set
			{
				if ((this._Value != value))
				{
					this._Value = value;
				}
			}
		}
		
		/// <summary>
		/// CanBeNull=false marks this column as non-nullable for LINQ to SQL.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DataType", DbType="NVarChar(250) NOT NULL", CanBeNull=false)]
		public string DataType
		{
			get
			{
				return this._DataType;
			}
			set
			{
				if ((this._DataType != value))
				{
					this._DataType = value;
				}
			}
		}
	}

	/// <summary>
	/// Implements both change notification interfaces so LINQ to SQL can track edits from the
	/// raised events.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.users")]
	public class users : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		/// <summary>
		/// Shared event args with an empty property name, reused for every PropertyChanging event.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private string _name;
		
		private System.Guid _ID;
		
		private string _Login;
		
		public users()
		{
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_name", DbType="NVarChar(50) NOT NULL", CanBeNull=false)]
		public string name
		{
			get
			{
				return this._name;
			}
			set
			{
				// PropertyChanging is raised before the field changes and PropertyChanged after
				// it, and only when the new value differs.
				if ((this._name != value))
				{
					this.SendPropertyChanging();
					this._name = value;
					this.SendPropertyChanged("name");
				}
			}
		}
		
		/// <summary>
		/// The primary key; the data manager compares it with Properties.PresetID.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ID", DbType="UniqueIdentifier NOT NULL", IsPrimaryKey=true)]
		public System.Guid ID
		{
			get
			{
				return this._ID;
			}
			set
			{
				if ((this._ID != value))
				{
					this.SendPropertyChanging();
					this._ID = value;
					this.SendPropertyChanged("ID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Login", DbType="NVarChar(50)")]
		public string Login
		{
			get
			{
				return this._Login;
			}
			set
			{
				if ((this._Login != value))
				{
					this.SendPropertyChanging();
					this._Login = value;
					this.SendPropertyChanged("Login");
				}
			}
		}

		/// <summary>
		/// Raises PropertyChanging only when a handler is attached.
		/// </summary>
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
