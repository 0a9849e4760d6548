#pragma warning disable 1591

namespace sdoc_lib.Models.CASH
{
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	using System.Data;
	using System.Collections.Generic;
	using System.Linq.Expressions;
	using System.ComponentModel;
	using System;

	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.ActDoc")]
	public partial class ActDoc : INotifyPropertyChanging, INotifyPropertyChanged
	{
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private System.Guid _ID;
		
		private System.DateTime _CreateDate;
		
		private string _XmlProperties;
		
		private System.Nullable<System.Guid> _UserID;
		
		private string _NumID;
		
		private string _Receiver;
		
		private System.Nullable<decimal> _NoNDSCost;
		
		private System.Nullable<decimal> _NDS;
		
		private System.Nullable<decimal> _Price;
		
		private bool _IsInvoice;
		
		private bool _IsReport;
		
		private System.Nullable<System.DateTime> _ActDate;
		
    #region Extensibility Method Definitions
    partial void OnCreated();
    partial void OnIDChanging(System.Guid value);
    partial void OnIDChanged();
    partial void OnCreateDateChanging(System.DateTime value);
    partial void OnCreateDateChanged();
    partial void OnXmlPropertiesChanging(string value);
    partial void OnXmlPropertiesChanged();
    partial void OnUserIDChanging(System.Nullable<System.Guid> value);
    partial void OnUserIDChanged();
    partial void OnNumIDChanging(string value);
    partial void OnNumIDChanged();
    partial void OnReceiverChanging(string value);
    partial void OnReceiverChanged();
    partial void OnNoNDSCostChanging(System.Nullable<decimal> value);
    partial void OnNoNDSCostChanged();
    partial void OnNDSChanging(System.Nullable<decimal> value);
    partial void OnNDSChanged();
    partial void OnPriceChanging(System.Nullable<decimal> value);
    partial void OnPriceChanged();
    partial void OnIsInvoiceChanging(bool value);
    partial void OnIsInvoiceChanged();
    partial void OnIsReportChanging(bool value);
    partial void OnIsReportChanged();
    partial void OnActDateChanging(System.Nullable<System.DateTime> value);
    partial void OnActDateChanged();
    #endregion
		
		public ActDoc()
		{
			OnCreated();
		}
		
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
					this.OnIDChanging(value);
					this.SendPropertyChanging();
					this._ID = value;
					this.SendPropertyChanged("ID");
					this.OnIDChanged();
				}
			}
		}
		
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_UserID", DbType="UniqueIdentifier")]
		public System.Nullable<System.Guid> UserID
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_NumID", DbType="VarChar(13)")]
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Receiver", DbType="NVarChar(250)")]
		public string Receiver
		{
			get
			{
				return this._Receiver;
			}
			set
			{
				if ((this._Receiver != value))
				{
					this.OnReceiverChanging(value);
					this.SendPropertyChanging();
					this._Receiver = value;
					this.SendPropertyChanged("Receiver");
					this.OnReceiverChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_NoNDSCost", DbType="Decimal(24,2)")]
		public System.Nullable<decimal> NoNDSCost
		{
			get
			{
				return this._NoNDSCost;
			}
			set
			{
				if ((this._NoNDSCost != value))
				{
					this.OnNoNDSCostChanging(value);
					this.SendPropertyChanging();
					this._NoNDSCost = value;
					this.SendPropertyChanged("NoNDSCost");
					this.OnNoNDSCostChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_NDS", DbType="Decimal(24,2)")]
		public System.Nullable<decimal> NDS
		{
			get
			{
				return this._NDS;
			}
			set
			{
				if ((this._NDS != value))
				{
					this.OnNDSChanging(value);
					this.SendPropertyChanging();
					this._NDS = value;
					this.SendPropertyChanged("NDS");
					this.OnNDSChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Price", DbType="Decimal(24,2)")]
		public System.Nullable<decimal> Price
		{
			get
			{
				return this._Price;
			}
			set
			{
				if ((this._Price != value))
				{
					this.OnPriceChanging(value);
					this.SendPropertyChanging();
					this._Price = value;
					this.SendPropertyChanged("Price");
					this.OnPriceChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_IsInvoice", DbType="Bit NOT NULL")]
		public bool IsInvoice
		{
			get
			{
				return this._IsInvoice;
			}
			set
			{
				if ((this._IsInvoice != value))
				{
					this.OnIsInvoiceChanging(value);
					this.SendPropertyChanging();
					this._IsInvoice = value;
					this.SendPropertyChanged("IsInvoice");
					this.OnIsInvoiceChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_IsReport", DbType="Bit NOT NULL")]
		public bool IsReport
		{
			get
			{
				return this._IsReport;
			}
			set
			{
				if ((this._IsReport != value))
				{
					this.OnIsReportChanging(value);
					this.SendPropertyChanging();
					this._IsReport = value;
					this.SendPropertyChanged("IsReport");
					this.OnIsReportChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ActDate", DbType="DateTime")]
		public System.Nullable<System.DateTime> ActDate
		{
			get
			{
				return this._ActDate;
			}
			set
			{
				if ((this._ActDate != value))
				{
					this.OnActDateChanging(value);
					this.SendPropertyChanging();
					this._ActDate = value;
					this.SendPropertyChanged("ActDate");
					this.OnActDateChanged();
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
	
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.ActPrice")]
	public partial class ActPrice : INotifyPropertyChanging, INotifyPropertyChanged
	{
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private System.Guid _ID;
		
		private string _Name;
		
		private EntitySet<ActService> _ActService;
		
    #region Extensibility Method Definitions
    partial void OnCreated();
    partial void OnIDChanging(System.Guid value);
    partial void OnIDChanged();
    partial void OnNameChanging(string value);
    partial void OnNameChanged();
    #endregion
		
		public ActPrice()
		{
			this._ActService = new EntitySet<ActService>(new Action<ActService>(this.attach_ActService), new Action<ActService>(this.detach_ActService));
			OnCreated();
		}
		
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
					this.OnIDChanging(value);
					this.SendPropertyChanging();
					this._ID = value;
					this.SendPropertyChanged("ID");
					this.OnIDChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Name", DbType="NVarChar(64) NOT NULL", CanBeNull=false)]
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
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="ActPrice_ActService", Storage="_ActService", ThisKey="ID", OtherKey="PriceID")]
		public EntitySet<ActService> ActService
		{
			get
			{
				return this._ActService;
			}
			set
			{
				this._ActService.Assign(value);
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
		
		private void attach_ActService(ActService entity)
		{
			this.SendPropertyChanging();
			entity.ActPrice = this;
		}
		
		private void detach_ActService(ActService entity)
		{
			this.SendPropertyChanging();
			entity.ActPrice = null;
		}
	}
	
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.ActService")]
	public partial class ActService : INotifyPropertyChanging, INotifyPropertyChanged
	{
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private System.Guid _ID;
		
		private System.Guid _PriceID;
		
		private string _Name;
		
		private string _Unit;
		
		private System.Nullable<decimal> _Cost;
		
		private System.Nullable<bool> _CostWithNDS;
		
		private System.Nullable<decimal> _NDS;
		
		private System.Nullable<bool> _NDSTenge;
		
		private System.Nullable<int> _DocCode;
		
		private System.Nullable<int> _OperCode;
		
		private string _CodeUsl;
		
		private EntityRef<ActPrice> _ActPrice;
		
    #region Extensibility Method Definitions
    partial void OnCreated();
    partial void OnIDChanging(System.Guid value);
    partial void OnIDChanged();
    partial void OnPriceIDChanging(System.Guid value);
    partial void OnPriceIDChanged();
    partial void OnNameChanging(string value);
    partial void OnNameChanged();
    partial void OnUnitChanging(string value);
    partial void OnUnitChanged();
    partial void OnCostChanging(System.Nullable<decimal> value);
    partial void OnCostChanged();
    partial void OnCostWithNDSChanging(System.Nullable<bool> value);
    partial void OnCostWithNDSChanged();
    partial void OnNDSChanging(System.Nullable<decimal> value);
    partial void OnNDSChanged();
    partial void OnNDSTengeChanging(System.Nullable<bool> value);
    partial void OnNDSTengeChanged();
    partial void OnDocCodeChanging(System.Nullable<int> value);
    partial void OnDocCodeChanged();
    partial void OnOperCodeChanging(System.Nullable<int> value);
    partial void OnOperCodeChanged();
    partial void OnCodeUslChanging(string value);
    partial void OnCodeUslChanged();
    #endregion
		
		public ActService()
		{
			this._ActPrice = default(EntityRef<ActPrice>);
			OnCreated();
		}
		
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
					this.OnIDChanging(value);
					this.SendPropertyChanging();
					this._ID = value;
					this.SendPropertyChanged("ID");
					this.OnIDChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PriceID", DbType="UniqueIdentifier NOT NULL")]
		public System.Guid PriceID
		{
			get
			{
				return this._PriceID;
			}
			set
			{
				if ((this._PriceID != value))
				{
					if (this._ActPrice.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.OnPriceIDChanging(value);
					this.SendPropertyChanging();
					this._PriceID = value;
					this.SendPropertyChanged("PriceID");
					this.OnPriceIDChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Name", DbType="NVarChar(255)")]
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Unit", DbType="NVarChar(32)")]
		public string Unit
		{
			get
			{
				return this._Unit;
			}
			set
			{
				if ((this._Unit != value))
				{
					this.OnUnitChanging(value);
					this.SendPropertyChanging();
					this._Unit = value;
					this.SendPropertyChanged("Unit");
					this.OnUnitChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Cost", DbType="Decimal(18,2)")]
		public System.Nullable<decimal> Cost
		{
			get
			{
				return this._Cost;
			}
			set
			{
				if ((this._Cost != value))
				{
					this.OnCostChanging(value);
					this.SendPropertyChanging();
					this._Cost = value;
					this.SendPropertyChanged("Cost");
					this.OnCostChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CostWithNDS", DbType="Bit")]
		public System.Nullable<bool> CostWithNDS
		{
			get
			{
				return this._CostWithNDS;
			}
			set
			{
				if ((this._CostWithNDS != value))
				{
					this.OnCostWithNDSChanging(value);
					this.SendPropertyChanging();
					this._CostWithNDS = value;
					this.SendPropertyChanged("CostWithNDS");
					this.OnCostWithNDSChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_NDS", DbType="Decimal(18,2)")]
		public System.Nullable<decimal> NDS
		{
			get
			{
				return this._NDS;
			}
			set
			{
				if ((this._NDS != value))
				{
					this.OnNDSChanging(value);
					this.SendPropertyChanging();
					this._NDS = value;
					this.SendPropertyChanged("NDS");
					this.OnNDSChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_NDSTenge", DbType="Bit")]
		public System.Nullable<bool> NDSTenge
		{
			get
			{
				return this._NDSTenge;
			}
			set
			{
				if ((this._NDSTenge != value))
				{
					this.OnNDSTengeChanging(value);
					this.SendPropertyChanging();
					this._NDSTenge = value;
					this.SendPropertyChanged("NDSTenge");
					this.OnNDSTengeChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DocCode", DbType="Int")]
		public System.Nullable<int> DocCode
		{
			get
			{
				return this._DocCode;
			}
			set
			{
				if ((this._DocCode != value))
				{
					this.OnDocCodeChanging(value);
					this.SendPropertyChanging();
					this._DocCode = value;
					this.SendPropertyChanged("DocCode");
					this.OnDocCodeChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OperCode", DbType="Int")]
		public System.Nullable<int> OperCode
		{
			get
			{
				return this._OperCode;
			}
			set
			{
				if ((this._OperCode != value))
				{
					this.OnOperCodeChanging(value);
					this.SendPropertyChanging();
					this._OperCode = value;
					this.SendPropertyChanged("OperCode");
					this.OnOperCodeChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CodeUsl", DbType="NVarChar(32)")]
		public string CodeUsl
		{
			get
			{
				return this._CodeUsl;
			}
			set
			{
				if ((this._CodeUsl != value))
				{
					this.OnCodeUslChanging(value);
					this.SendPropertyChanging();
					this._CodeUsl = value;
					this.SendPropertyChanged("CodeUsl");
					this.OnCodeUslChanged();
				}
			}
		}
		
		[global::Newtonsoft.Json.JsonIgnoreAttribute()]
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="ActPrice_ActService", Storage="_ActPrice", ThisKey="PriceID", OtherKey="ID", IsForeignKey=true)]
		public ActPrice ActPrice
		{
			get
			{
				return this._ActPrice.Entity;
			}
			set
			{
				ActPrice previousValue = this._ActPrice.Entity;
				if (((previousValue != value) 
							|| (this._ActPrice.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._ActPrice.Entity = null;
						previousValue.ActService.Remove(this);
					}
					this._ActPrice.Entity = value;
					if ((value != null))
					{
						value.ActService.Add(this);
						this._PriceID = value.ID;
					}
					else
					{
						this._PriceID = default(System.Guid);
					}
					this.SendPropertyChanged("ActPrice");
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
