#pragma warning disable 1591

namespace sdoc_lib.Models.FOREIGNPERSONS
{
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	using System.Data;
	using System.Linq.Expressions;
	using System.ComponentModel;
	using System;

	[global::System.Data.Linq.Mapping.DatabaseAttribute(Name="broker_ts")]
	public partial class DataModelDataContext : System.Data.Linq.DataContext
	{
		
		private static System.Data.Linq.Mapping.MappingSource mappingSource = new AttributeMappingSource();
		
    #region Extensibility Method Definitions
    partial void OnCreated();
    #endregion
    
		public DataModelDataContext() : 
				base(global::sdoc_lib.Properties.Settings.Default.broker_tsConnectionString1, mappingSource)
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

		public System.Data.Linq.Table<ForeignPersons> ForeignPersons
		{
			get
			{
				return this.GetTable<ForeignPersons>();
			}
		}
	}

	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.ForeignPersons")]
	public partial class ForeignPersons : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _ID;
		
		private string _Name;

		private string _KrName;

		private string _PostalCode;

		private string _CountryCode;

		private string _CountryName;

		private string _Region;

		private string _City;

		private string _StreetHouse;

		private int _Lang;
		
		private string _MPO;
		
		private string _BIN;
		
		private string _RNN;

		private string _KATO;
		
		private string _Kategory;

		private string _Reserv;
		
    #region Extensibility Method Definitions
    partial void OnLoaded();
    partial void OnValidate(System.Data.Linq.ChangeAction action);
    partial void OnCreated();
    partial void OnIDChanging(int value);
    partial void OnIDChanged();
    partial void OnNameChanging(string value);
    partial void OnNameChanged();
    partial void OnKrNameChanging(string value);
    partial void OnKrNameChanged();
    partial void OnPostalCodeChanging(string value);
    partial void OnPostalCodeChanged();
    partial void OnCountryCodeChanging(string value);
    partial void OnCountryCodeChanged();
    partial void OnCountryNameChanging(string value);
    partial void OnCountryNameChanged();
    partial void OnRegionChanging(string value);
    partial void OnRegionChanged();
    partial void OnCityChanging(string value);
    partial void OnCityChanged();
    partial void OnStreetHouseChanging(string value);
    partial void OnStreetHouseChanged();
    partial void OnLangChanging(int value);
    partial void OnLangChanged();
    partial void OnMPOChanging(string value);
    partial void OnMPOChanged();
    partial void OnBINChanging(string value);
    partial void OnBINChanged();
    partial void OnRNNChanging(string value);
    partial void OnRNNChanged();
    partial void OnKATOChanging(string value);
    partial void OnKATOChanged();
    partial void OnKategoryChanging(string value);
    partial void OnKategoryChanged();
    partial void OnReservChanging(string value);
    partial void OnReservChanged();
    #endregion

		public ForeignPersons()
		{
			OnCreated();
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ID", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public int ID
		{
			get
			{
				return this._ID;
			}
			set
			{
				if ((this._ID != value))
				{
					this.OnIDChanging(value);
					this.SendPropertyChanging();
					this._ID = value;
					this.SendPropertyChanged("ID");
					this.OnIDChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Name", DbType="NVarChar(300) NOT NULL", CanBeNull=false)]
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
					this.OnNameChanging(value);
					this.SendPropertyChanging();
					this._Name = value;
					this.SendPropertyChanged("Name");
					this.OnNameChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_KrName", DbType="NVarChar(120)")]
		public string KrName
		{
			get
			{
				return this._KrName;
			}
			set
			{
				if ((this._KrName != value))
				{
					this.OnKrNameChanging(value);
					this.SendPropertyChanging();
					this._KrName = value;
					this.SendPropertyChanged("KrName");
					this.OnKrNameChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PostalCode", DbType="NVarChar(20)")]
		public string PostalCode
		{
			get
			{
				return this._PostalCode;
			}
			set
			{
				if ((this._PostalCode != value))
				{
					this.OnPostalCodeChanging(value);
					this.SendPropertyChanging();
					this._PostalCode = value;
					this.SendPropertyChanged("PostalCode");
					this.OnPostalCodeChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CountryCode", DbType="NVarChar(6)")]
		public string CountryCode
		{
			get
			{
				return this._CountryCode;
			}
			set
			{
				if ((this._CountryCode != value))
				{
					this.OnCountryCodeChanging(value);
					this.SendPropertyChanging();
					this._CountryCode = value;
					this.SendPropertyChanged("CountryCode");
					this.OnCountryCodeChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CountryName", DbType="NVarChar(50)")]
		public string CountryName
		{
			get
			{
				return this._CountryName;
			}
			set
			{
				if ((this._CountryName != value))
				{
					this.OnCountryNameChanging(value);
					this.SendPropertyChanging();
					this._CountryName = value;
					this.SendPropertyChanged("CountryName");
					this.OnCountryNameChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Region", DbType="NVarChar(50)")]
		public string Region
		{
			get
			{
				return this._Region;
			}
			set
			{
				if ((this._Region != value))
				{
					this.OnRegionChanging(value);
					this.SendPropertyChanging();
					this._Region = value;
					this.SendPropertyChanged("Region");
					this.OnRegionChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_City", DbType="NVarChar(50)")]
		public string City
		{
			get
			{
				return this._City;
			}
			set
			{
				if ((this._City != value))
				{
					this.OnCityChanging(value);
					this.SendPropertyChanging();
					this._City = value;
					this.SendPropertyChanged("City");
					this.OnCityChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_StreetHouse", DbType="NVarChar(90)")]
		public string StreetHouse
		{
			get
			{
				return this._StreetHouse;
			}
			set
			{
				if ((this._StreetHouse != value))
				{
					this.OnStreetHouseChanging(value);
					this.SendPropertyChanging();
					this._StreetHouse = value;
					this.SendPropertyChanged("StreetHouse");
					this.OnStreetHouseChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Lang", DbType="Int NOT NULL", IsPrimaryKey=true)]
		public int Lang
		{
			get
			{
				return this._Lang;
			}
			set
			{
				if ((this._Lang != value))
				{
					this.OnLangChanging(value);
					this.SendPropertyChanging();
					this._Lang = value;
					this.SendPropertyChanged("Lang");
					this.OnLangChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_MPO", DbType="Char(6)")]
		public string MPO
		{
			get
			{
				return this._MPO;
			}
			set
			{
				if ((this._MPO != value))
				{
					this.OnMPOChanging(value);
					this.SendPropertyChanging();
					this._MPO = value;
					this.SendPropertyChanged("MPO");
					this.OnMPOChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_BIN", DbType="NVarChar(20)")]
		public string BIN
		{
			get
			{
				return this._BIN;
			}
			set
			{
				if ((this._BIN != value))
				{
					this.OnBINChanging(value);
					this.SendPropertyChanging();
					this._BIN = value;
					this.SendPropertyChanged("BIN");
					this.OnBINChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RNN", DbType="NVarChar(20)")]
		public string RNN
		{
			get
			{
				return this._RNN;
			}
			set
			{
				if ((this._RNN != value))
				{
					this.OnRNNChanging(value);
					this.SendPropertyChanging();
					this._RNN = value;
					this.SendPropertyChanged("RNN");
					this.OnRNNChanged();
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_KATO", DbType="NVarChar(20)")]
		public string KATO
		{
			get
			{
				return this._KATO;
			}
			set
			{
				if ((this._KATO != value))
				{
					this.OnKATOChanging(value);
					this.SendPropertyChanging();
					this._KATO = value;
					this.SendPropertyChanged("KATO");
					this.OnKATOChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Kategory", DbType="NVarChar(20)")]
		public string Kategory
		{
			get
			{
				return this._Kategory;
			}
			set
			{
				if ((this._Kategory != value))
				{
					this.OnKategoryChanging(value);
					this.SendPropertyChanging();
					this._Kategory = value;
					this.SendPropertyChanged("Kategory");
					this.OnKategoryChanged();
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Reserv", DbType="NVarChar(20)")]
		public string Reserv
		{
			get
			{
				return this._Reserv;
			}
			set
			{
				if ((this._Reserv != value))
				{
					this.OnReservChanging(value);
					this.SendPropertyChanging();
					this._Reserv = value;
					this.SendPropertyChanged("Reserv");
					this.OnReservChanged();
				}
			}
		}

		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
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
#pragma warning restore 1591
