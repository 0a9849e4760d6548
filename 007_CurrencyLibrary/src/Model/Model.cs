/*
 * LINQ to SQL entity classes that map the Catalogs.Languages and Settings.CurrencySettings tables
 * to objects. Each mapped property keeps its value in the private field named by its
 * ColumnAttribute Storage. Its setter acts only when the value actually changes, raising
 * PropertyChanging before the write and PropertyChanged after it, which is how a DataContext
 * detects edits to track. Languages also holds a one-to-many link to CurrencyValues through
 * LanguageID, and EntitySet callbacks keep that link consistent from both sides.
 */
using System;
using System.Data.Linq.Mapping;
using System.Data.Linq;
using System.ComponentModel;
namespace CurrencyLibrary.Model
{
	[global::System.Data.Linq.Mapping.TableAttribute(Name="Catalogs.Languages")]
	public class Languages : INotifyPropertyChanging, INotifyPropertyChanged
	{
		/// <summary>
		/// One shared PropertyChanging argument with an empty name is reused for every change, so
		/// listeners learn that the entity is changing but not which property.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		private System.Guid _ID;
		private string _Code;
		private string _Alpha2;
		private string _Alpha3;
		private string _Name;
		private string _OriginalName;
		private EntitySet<CurrencyValues> _CurrencyValues;
		public Languages()
		{
			// The EntitySet's add and remove callbacks set or clear each CurrencyValues item's
			// Languages reference, so adding a child to this collection links it back to this
			// language.
			this._CurrencyValues = new EntitySet<CurrencyValues>(new Action<CurrencyValues>(this.attach_CurrencyValues), new Action<CurrencyValues>(this.detach_CurrencyValues));
		}
		/// <summary>
		/// Primary key, which the DataContext uses to identify the entity; changing it raises the
		/// same notifications as any other column.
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
				// Comparing first means assigning the current value raises no events and isn't
				// recorded as a change.
				if ((this._ID != value))
				{
					this.SendPropertyChanging();
					this._ID = value;
					this.SendPropertyChanged("ID");
				}
			}
		}
		/// <summary>
		/// NChar columns are fixed length, so SQL Server pads shorter values with spaces.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Code", DbType="NChar(3)")]
		public string Code
		{
			get
			{
				return this._Code;
			}
			set
			{
				if ((this._Code != value))
				{
					this.SendPropertyChanging();
					this._Code = value;
					this.SendPropertyChanged("Code");
				}
			}
		}
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Alpha2", DbType="NChar(2)")]
		public string Alpha2
		{
			get
			{
				return this._Alpha2;
			}
			set
			{
				if ((this._Alpha2 != value))
				{
					this.SendPropertyChanging();
					this._Alpha2 = value;
					this.SendPropertyChanged("Alpha2");
				}
			}
		}
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Alpha3", DbType="NChar(3)")]
		public string Alpha3
		{
			get
			{
				return this._Alpha3;
			}
			set
			{
				if ((this._Alpha3 != value))
				{
					this.SendPropertyChanging();
					this._Alpha3 = value;
					this.SendPropertyChanged("Alpha3");
				}
			}
		}
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Name", DbType="NVarChar(64)")]
		public string Name
		{
			get
			{
				return this._Name;
			}
			set
			{
				if ((this._Name != value))
				{
					this.SendPropertyChanging();
					this._Name = value;
					this.SendPropertyChanged("Name");
				}
			}
		}
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OriginalName", DbType="NVarChar(64)")]
		public string OriginalName
		{
			get
			{
				return this._OriginalName;
			}
			set
			{
				if ((this._OriginalName != value))
				{
					this.SendPropertyChanging();
					this._OriginalName = value;
					this.SendPropertyChanged("OriginalName");
				}
			}
		}
		/// <summary>
		/// The set holds the CurrencyValues rows whose LanguageID equals this language's ID.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Languages_CurrencyValues", Storage="_CurrencyValues", ThisKey="ID", OtherKey="LanguageID")]
		public EntitySet<CurrencyValues> CurrencyValues
		{
			get
			{
				return this._CurrencyValues;
			}
			set
			{
				// Assign replaces the set's contents rather than the set itself, so the callbacks
				// from the constructor stay in place.
				this._CurrencyValues.Assign(value);
			}
		}
		public event PropertyChangingEventHandler PropertyChanging;
		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// Raised before the field is written, so a listener can capture the entity while it still
		/// holds the old value.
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
		private void attach_CurrencyValues(CurrencyValues entity)
		{
			// This language announces a change before the child's back-reference is set or
			// cleared.
			this.SendPropertyChanging();
			entity.Languages = this;
		}
		private void detach_CurrencyValues(CurrencyValues entity)
		{
			this.SendPropertyChanging();
			entity.Languages = null;
		}
	}
	
	/// <summary>
	/// Entity for Settings.CurrencySettings: one row per guid with a username and the pType,
	/// pAddress, pPort, pLogin, pPassword and pIsUseProxy columns.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute(Name="Settings.CurrencySettings")]
	public class CurrencySettings : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		private System.Guid _guid;
		private string _username;
		private string _pType;
		private string _pAddress;
		private string _pPort;
		private string _pLogin;
		private string _pPassword;
		private bool _pIsUseProxy;
		public CurrencySettings()
		{
		}
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_guid", DbType="UniqueIdentifier NOT NULL", IsPrimaryKey=true)]
		public System.Guid guid
		{
			get
			{
				return this._guid;
			}
			set
			{
				if ((this._guid != value))
				{
					this.SendPropertyChanging();
					this._guid = value;
					this.SendPropertyChanged("guid");
				}
			}
		}
		/// <summary>
		/// These string columns are NOT NULL and mapped with CanBeNull=false, so saving a null in
		/// any of them fails at the database.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_username", DbType="NVarChar(50) NOT NULL", CanBeNull=false)]
		public string username
		{
			get
			{
				return this._username;
			}
			set
			{
				if ((this._username != value))
				{
					this.SendPropertyChanging();
					this._username = value;
					this.SendPropertyChanged("username");
				}
			}
		}
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_pType", DbType="NVarChar(16) NOT NULL", CanBeNull=false)]
		public string pType
		{
			get
			{
				return this._pType;
			}
			set
			{
				if ((this._pType != value))
				{
					this.SendPropertyChanging();
					this._pType = value;
					this.SendPropertyChanged("pType");
				}
			}
		}
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_pAddress", DbType="NVarChar(100) NOT NULL", CanBeNull=false)]
		public string pAddress
		{
			get
			{
				return this._pAddress;
			}
			set
			{
				if ((this._pAddress != value))
				{
					this.SendPropertyChanging();
					this._pAddress = value;
					this.SendPropertyChanged("pAddress");
				}
			}
		}
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_pPort", DbType="NVarChar(16) NOT NULL", CanBeNull=false)]
		public string pPort
		{
			get
			{
				return this._pPort;
			}
			set
			{
				if ((this._pPort != value))
				{
					this.SendPropertyChanging();
					this._pPort = value;
					this.SendPropertyChanged("pPort");
				}
			}
		}
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_pLogin", DbType="NVarChar(50) NOT NULL", CanBeNull=false)]
		public string pLogin
		{
			get
			{
				return this._pLogin;
			}
			set
			{
				if ((this._pLogin != value))
				{
					this.SendPropertyChanging();
					this._pLogin = value;
					this.SendPropertyChanged("pLogin");
				}
			}
		}
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_pPassword", DbType="NVarChar(20) NOT NULL", CanBeNull=false)]
		public string pPassword
		{
			get
			{
				return this._pPassword;
			}
			set
			{
				if ((this._pPassword != value))
				{
					this.SendPropertyChanging();
					this._pPassword = value;
					this.SendPropertyChanged("pPassword");
				}
			}
		}
		/// <summary>
		/// Bit NOT NULL maps to a non-nullable bool, so a new object starts with false.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_pIsUseProxy", DbType="Bit NOT NULL")]
		public bool pIsUseProxy
		{
			get
			{
				return this._pIsUseProxy;
			}
			set
			{
				if ((this._pIsUseProxy != value))
				{
					this.SendPropertyChanging();
					this._pIsUseProxy = value;
					this.SendPropertyChanged("pIsUseProxy");
				}
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		/// <summary>
		/// Same pattern as Languages: PropertyChanging with the shared empty argument before a
		/// write, PropertyChanged with the column's property name after it.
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
