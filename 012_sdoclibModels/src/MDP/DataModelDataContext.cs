/*
 * Maps the dbo.MDP table to the MDP entity for LINQ to SQL and supplies DataModelDataContext,
 * through which DataManager queries, inserts and deletes those rows. Each column property keeps
 * its value in a private field. When a new value differs, the setter calls a partial Changing
 * hook, raises PropertyChanging, stores the value, raises PropertyChanged with the property name
 * and calls the Changed hook. These events let the context learn which entities changed before
 * SubmitChanges writes them. Every context instance is built on one shared attribute mapping and
 * exposes the table as its MDP property.
 */
using System.Data.Linq;
using System.Data.SqlClient;
using System.Data.Linq.Mapping;
using System.Data;
using System.Linq.Expressions;
using System.ComponentModel;
using System;
using Isdoc_lib;
using static Isdoc_lib.ExClasses;

namespace sdoc_lib.Models.MDP
{
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.MDP")]
	public partial class MDP : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		/// <summary>
		/// The changing event never names a property, so one shared args instance serves every
		/// raise.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		/// <summary>
		/// Backing fields, one per mapped column. The Storage name in each ColumnAttribute points
		/// LINQ to SQL at these fields, so loading a row fills them directly, without the setters
		/// or their events.
		/// </summary>
		private System.Guid _ID;
		
		private System.Guid _UserID;
		
		private System.DateTime _CreateDate;
		
		private string _Comment;
		
		private string _XmlProperties;
		
		private string _NumID;
		
		private string _TIRID;
		
		private string _TIRSeries;
		
		private string _CarrierName;
		
		private string _DispatchCountryName;
		
		private string _DestinationCountryName;
		
		private System.Nullable<int> _TotalPackages;
		
		private System.Nullable<int> _GoodsQuantity;
		
		private System.Nullable<int> _DocTypeID;
		
		private bool _IsDeleted;
		
		private System.Nullable<System.DateTime> _DeleteDate;
		
		private System.Nullable<long> _XmlCRC;
		
		/// <summary>
		/// Hooks that another part of this partial class may implement; a hook with no body
		/// elsewhere does nothing when called.
		/// </summary>
		partial void OnCreated();
		partial void OnIDChanging(System.Guid value);
		partial void OnIDChanged();
		partial void OnUserIDChanging(System.Guid value);
		partial void OnUserIDChanged();
		partial void OnCreateDateChanging(System.DateTime value);
		partial void OnCreateDateChanged();
		partial void OnCommentChanging(string value);
		partial void OnCommentChanged();
		partial void OnXmlPropertiesChanging(string value);
		partial void OnXmlPropertiesChanged();
		partial void OnNumIDChanging(string value);
		partial void OnNumIDChanged();
		partial void OnTIRIDChanging(string value);
		partial void OnTIRIDChanged();
		partial void OnTIRSeriesChanging(string value);
		partial void OnTIRSeriesChanged();
		partial void OnCarrierNameChanging(string value);
		partial void OnCarrierNameChanged();
		partial void OnDispatchCountryNameChanging(string value);
		partial void OnDispatchCountryNameChanged();
		partial void OnDestinationCountryNameChanging(string value);
		partial void OnDestinationCountryNameChanged();
		partial void OnTotalPackagesChanging(System.Nullable<int> value);
		partial void OnTotalPackagesChanged();
		partial void OnGoodsQuantityChanging(System.Nullable<int> value);
		partial void OnGoodsQuantityChanged();
		partial void OnDocTypeIDChanging(System.Nullable<int> value);
		partial void OnDocTypeIDChanged();
		partial void OnIsDeletedChanging(bool value);
		partial void OnIsDeletedChanged();
		partial void OnDeleteDateChanging(System.Nullable<System.DateTime> value);
		partial void OnDeleteDateChanged();
		partial void OnXmlCRCChanging(System.Nullable<long> value);
		partial void OnXmlCRCChanged();
		
		/// <summary>
		/// Only runs OnCreated; every field starts at its type's default value.
		/// </summary>
		public MDP()
		{
			OnCreated();
		}
		
		/// <summary>
		/// The primary key. LINQ to SQL identifies and tracks rows by it, and Chosen in DataManager
		/// filters on it.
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
				// An equal value returns at once, so assigning the same value raises no events and
				// marks nothing as changed.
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
		
		/// <summary>
		/// Owner of the record. ChangeUser changes it together with the UserID element inside
		/// XmlProperties.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_UserID", DbType="UniqueIdentifier NOT NULL")]
		public System.Guid UserID
		{
			get
			{
				return this._UserID;
			}
			set
			{
				if ((this._UserID != value))
				{
					this.OnUserIDChanging(value);
					this.SendPropertyChanging();
					this._UserID = value;
					this.SendPropertyChanged("UserID");
					this.OnUserIDChanged();
				}
			}
		}
		
		/// <summary>
		/// Not nullable. DataManager compares only its Date part with the window, so the time of
		/// day is ignored there.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CreateDate", DbType="DateTime NOT NULL")]
		public System.DateTime CreateDate
		{
			get
			{
				return this._CreateDate;
			}
			set
			{
				if ((this._CreateDate != value))
				{
					this.OnCreateDateChanging(value);
					this.SendPropertyChanging();
					this._CreateDate = value;
					this.SendPropertyChanged("CreateDate");
					this.OnCreateDateChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Comment", DbType="NVarChar(200)")]
		public string Comment
		{
			get
			{
				return this._Comment;
			}
			set
			{
				// For strings, != compares contents, so assigning an equal string counts as no
				// change.
				if ((this._Comment != value))
				{
					this.OnCommentChanging(value);
					this.SendPropertyChanging();
					this._Comment = value;
					this.SendPropertyChanged("Comment");
					this.OnCommentChanged();
				}
			}
		}
		
		/// <summary>
		/// UpdateCheck.Never leaves this XML column out of the concurrency check that LINQ to SQL
		/// adds to UPDATE and DELETE statements.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_XmlProperties", DbType="Xml", UpdateCheck=UpdateCheck.Never)]
		public string XmlProperties
		{
			get
			{
				return this._XmlProperties;
			}
			set
			{
				if ((this._XmlProperties != value))
				{
					this.OnXmlPropertiesChanging(value);
					this.SendPropertyChanging();
					this._XmlProperties = value;
					this.SendPropertyChanged("XmlProperties");
					this.OnXmlPropertiesChanged();
				}
			}
		}
		
		/// <summary>
		/// Fixed length of 13. DataManager finds existing rows and names the JSON files by this
		/// value.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_NumID", DbType="NChar(13)")]
		public string NumID
		{
			get
			{
				return this._NumID;
			}
			set
			{
				if ((this._NumID != value))
				{
					this.OnNumIDChanging(value);
					this.SendPropertyChanging();
					this._NumID = value;
					this.SendPropertyChanged("NumID");
					this.OnNumIDChanged();
				}
			}
		}
		
		/// <summary>
		/// Bound to one of the filter columns in DataManager, as are NumID, CarrierName and
		/// CreateDate.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TIRID", DbType="NVarChar(8)")]
		public string TIRID
		{
			get
			{
				return this._TIRID;
			}
			set
			{
				if ((this._TIRID != value))
				{
					this.OnTIRIDChanging(value);
					this.SendPropertyChanging();
					this._TIRID = value;
					this.SendPropertyChanged("TIRID");
					this.OnTIRIDChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TIRSeries", DbType="NVarChar(2)")]
		public string TIRSeries
		{
			get
			{
				return this._TIRSeries;
			}
			set
			{
				if ((this._TIRSeries != value))
				{
					this.OnTIRSeriesChanging(value);
					this.SendPropertyChanging();
					this._TIRSeries = value;
					this.SendPropertyChanged("TIRSeries");
					this.OnTIRSeriesChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CarrierName", DbType="NVarChar(150)")]
		public string CarrierName
		{
			get
			{
				return this._CarrierName;
			}
			set
			{
				if ((this._CarrierName != value))
				{
					this.OnCarrierNameChanging(value);
					this.SendPropertyChanging();
					this._CarrierName = value;
					this.SendPropertyChanged("CarrierName");
					this.OnCarrierNameChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DispatchCountryName", DbType="NVarChar(40)")]
		public string DispatchCountryName
		{
			get
			{
				return this._DispatchCountryName;
			}
			set
			{
				if ((this._DispatchCountryName != value))
				{
					this.OnDispatchCountryNameChanging(value);
					this.SendPropertyChanging();
					this._DispatchCountryName = value;
					this.SendPropertyChanged("DispatchCountryName");
					this.OnDispatchCountryNameChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DestinationCountryName", DbType="NVarChar(40)")]
		public string DestinationCountryName
		{
			get
			{
				return this._DestinationCountryName;
			}
			set
			{
				if ((this._DestinationCountryName != value))
				{
					this.OnDestinationCountryNameChanging(value);
					this.SendPropertyChanging();
					this._DestinationCountryName = value;
					this.SendPropertyChanged("DestinationCountryName");
					this.OnDestinationCountryNameChanged();
				}
			}
		}
		
		/// <summary>
		/// Nullable ints: null stands for an empty column.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TotalPackages", DbType="Int")]
		public System.Nullable<int> TotalPackages
		{
			get
			{
				return this._TotalPackages;
			}
			set
			{
				if ((this._TotalPackages != value))
				{
					this.OnTotalPackagesChanging(value);
					this.SendPropertyChanging();
					this._TotalPackages = value;
					this.SendPropertyChanged("TotalPackages");
					this.OnTotalPackagesChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_GoodsQuantity", DbType="Int")]
		public System.Nullable<int> GoodsQuantity
		{
			get
			{
				return this._GoodsQuantity;
			}
			set
			{
				if ((this._GoodsQuantity != value))
				{
					this.OnGoodsQuantityChanging(value);
					this.SendPropertyChanging();
					this._GoodsQuantity = value;
					this.SendPropertyChanged("GoodsQuantity");
					this.OnGoodsQuantityChanged();
				}
			}
		}
		
		/// <summary>
		/// Nullable, so a row with no type never equals a DocType in DataManager's queries and is
		/// never listed or exported.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DocTypeID", DbType="Int")]
		public System.Nullable<int> DocTypeID
		{
			get
			{
				return this._DocTypeID;
			}
			set
			{
				if ((this._DocTypeID != value))
				{
					this.OnDocTypeIDChanging(value);
					this.SendPropertyChanging();
					this._DocTypeID = value;
					this.SendPropertyChanged("DocTypeID");
					this.OnDocTypeIDChanged();
				}
			}
		}
		
		/// <summary>
		/// Not nullable. The queries in DataManager select rows without regard to it.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_IsDeleted", DbType="Bit NOT NULL")]
		public bool IsDeleted
		{
			get
			{
				return this._IsDeleted;
			}
			set
			{
				if ((this._IsDeleted != value))
				{
					this.OnIsDeletedChanging(value);
					this.SendPropertyChanging();
					this._IsDeleted = value;
					this.SendPropertyChanged("IsDeleted");
					this.OnIsDeletedChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DeleteDate", DbType="DateTime")]
		public System.Nullable<System.DateTime> DeleteDate
		{
			get
			{
				return this._DeleteDate;
			}
			set
			{
				if ((this._DeleteDate != value))
				{
					this.OnDeleteDateChanging(value);
					this.SendPropertyChanging();
					this._DeleteDate = value;
					this.SendPropertyChanged("DeleteDate");
					this.OnDeleteDateChanged();
				}
			}
		}
		
		/// <summary>
		/// Checksum of XmlProperties. ChangeUser sets it from CRC32.CRC after rewriting the XML.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_XmlCRC", DbType="BigInt")]
		public System.Nullable<long> XmlCRC
		{
			get
			{
				return this._XmlCRC;
			}
			set
			{
				if ((this._XmlCRC != value))
				{
					this.OnXmlCRCChanging(value);
					this.SendPropertyChanging();
					this._XmlCRC = value;
					this.SendPropertyChanged("XmlCRC");
					this.OnXmlCRCChanged();
				}
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		/// <summary>
		/// Raised before a field changes; with no subscriber nothing happens.
		/// </summary>
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		/// <summary>
		/// Raised after the change, with a new args object that names the property.
		/// </summary>
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}

	[global::System.Data.Linq.Mapping.DatabaseAttribute(Name="broker_ts")]
	public partial class DataModelDataContext : System.Data.Linq.DataContext
	{
		
		/// <summary>
		/// Static, so every context of this class shares one mapping source, and its mapping
		/// metadata is reused rather than built per context.
		/// </summary>
		private static System.Data.Linq.Mapping.MappingSource mappingSource = new AttributeMappingSource();
		
		partial void OnCreated();
		
		/// <summary>
		/// Without an argument, the connection string comes from the application settings;
		/// DataManager always passes its own string instead.
		/// </summary>
		public DataModelDataContext() : 
				base(global::sdoc_lib.Properties.Settings.Default.broker_tsConnectionString2, mappingSource)
		{
			OnCreated();
		}
		
		/// <summary>
		/// The overload DataManager uses; the other overloads take an open connection or a
		/// different mapping source.
		/// </summary>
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
		
		/// <summary>
		/// Each read returns the table from GetTable; queries built on it run only when they are
		/// enumerated or counted.
		/// </summary>
		public System.Data.Linq.Table<MDP> MDP
		{
			get
			{
				return this.GetTable<MDP>();
			}
		}
	}
}
