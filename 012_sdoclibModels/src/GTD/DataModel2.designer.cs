#pragma warning disable 1591

namespace sdoc_lib.Models.GTD
{
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	using System.Data;
	using System.Linq.Expressions;
	using System.ComponentModel;
	using System;
	
	[global::System.Data.Linq.Mapping.TableAttribute(Name="DBO.GTD")]
	public partial class GTD_small : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private bool _IsSelected;

		private string _Name;
		
		private System.DateTime _CreateDate;
		
		private System.Nullable<System.DateTime> _GTDDate;
		
		private System.Nullable<int> _DocTypeID;
		
		private System.Nullable<System.Guid> _UserID;
		
		private string _Direction;
		
		private string _Proc;
		
		private string _forwarder;
		
		private string _consignee;
		
		private string _Num;
		
		private string _NumID;
		
		private System.Nullable<System.DateTime> _ExecutionDate;
		
		private bool _IsDeleted;
		
		private System.Guid _ID;
		
    #region Определения метода расширяемости
    partial void OnIsSelectedChanging(bool value);
    partial void OnIsSelectedChanged();
    partial void OnNameChanging(string value);
    partial void OnNameChanged();
    partial void OnCreateDateChanging(System.DateTime value);
    partial void OnCreateDateChanged();
    partial void OnGTDDateChanging(System.Nullable<System.DateTime> value);
    partial void OnGTDDateChanged();
    partial void OnDocTypeIDChanging(System.Nullable<int> value);
    partial void OnDocTypeIDChanged();
    partial void OnUserIDChanging(System.Nullable<System.Guid> value);
    partial void OnUserIDChanged();
    partial void OnDirectionChanging(string value);
    partial void OnDirectionChanged();
    partial void OnProcChanging(string value);
    partial void OnProcChanged();
    partial void OnforwarderChanging(string value);
    partial void OnforwarderChanged();
    partial void OnconsigneeChanging(string value);
    partial void OnconsigneeChanged();
    partial void OnNumChanging(string value);
    partial void OnNumChanged();
    partial void OnNumIDChanging(string value);
    partial void OnNumIDChanged();
    partial void OnExecutionDateChanging(System.Nullable<System.DateTime> value);
    partial void OnExecutionDateChanged();
    partial void OnIsDeletedChanging(bool value);
    partial void OnIsDeletedChanged();
    partial void OnIDChanging(System.Guid value);
    partial void OnIDChanged();
    partial void OnIsCloudOnlyChanging(bool value);
    partial void OnIsCloudOnlyChanged();
    #endregion

        public bool IsSelected {
            get
            {
                return this._IsSelected;
            }
            set
            {
                if ((this._IsSelected != value))
                {
                    this.OnIsSelectedChanging(value);
                    this.SendPropertyChanging();
                    this._IsSelected = value;
                    this.SendPropertyChanged("IsSelected");
                    this.OnIsSelectedChanged();
                }
            }
        }
        private bool _IsCloudOnly;

        public GTD_small()
		{
			;
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Name", DbType="NVarChar(100) NOT NULL", CanBeNull=false)]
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_GTDDate", DbType="DateTime")]
		public System.Nullable<System.DateTime> GTDDate
		{
			get
			{
				return this._GTDDate;
			}
			set
			{
				if ((this._GTDDate != value))
				{
					this.OnGTDDateChanging(value);
					this.SendPropertyChanging();
					this._GTDDate = value;
					this.SendPropertyChanged("GTDDate");
					this.OnGTDDateChanged();
				}
			}
		}
		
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Direction", DbType="NVarChar(10)")]
		public string Direction
		{
			get
			{
				return this._Direction;
			}
			set
			{
				if ((this._Direction != value))
				{
					this.OnDirectionChanging(value);
					this.SendPropertyChanging();
					this._Direction = value;
					this.SendPropertyChanged("Direction");
					this.OnDirectionChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="[Proc]", Storage="_Proc", DbType="NVarChar(10)")]
		public string Proc
		{
			get
			{
				return this._Proc;
			}
			set
			{
				if ((this._Proc != value))
				{
					this.OnProcChanging(value);
					this.SendPropertyChanging();
					this._Proc = value;
					this.SendPropertyChanged("Proc");
					this.OnProcChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_forwarder", DbType="NVarChar(1000)")]
		public string forwarder
		{
			get
			{
				return this._forwarder;
			}
			set
			{
				if ((this._forwarder != value))
				{
					this.OnforwarderChanging(value);
					this.SendPropertyChanging();
					this._forwarder = value;
					this.SendPropertyChanged("forwarder");
					this.OnforwarderChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_consignee", DbType="NVarChar(1000)")]
		public string consignee
		{
			get
			{
				return this._consignee;
			}
			set
			{
				if ((this._consignee != value))
				{
					this.OnconsigneeChanging(value);
					this.SendPropertyChanging();
					this._consignee = value;
					this.SendPropertyChanged("consignee");
					this.OnconsigneeChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Num", DbType="NChar(30)")]
		public string Num
		{
			get
			{
				return this._Num;
			}
			set
			{
				if ((this._Num != value))
				{
					this.OnNumChanging(value);
					this.SendPropertyChanging();
					this._Num = value;
					this.SendPropertyChanged("Num");
					this.OnNumChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_NumID", DbType="NChar(20)")]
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ExecutionDate", DbType="DateTime")]
		public System.Nullable<System.DateTime> ExecutionDate
		{
			get
			{
				return this._ExecutionDate;
			}
			set
			{
				if ((this._ExecutionDate != value))
				{
					this.OnExecutionDateChanging(value);
					this.SendPropertyChanging();
					this._ExecutionDate = value;
					this.SendPropertyChanged("ExecutionDate");
					this.OnExecutionDateChanged();
				}
			}
		}
		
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

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_IsCloudOnly", DbType = "Bit NOT NULL")]
        public bool IsCloudOnly
        {
            get
            {
                return this._IsCloudOnly;
            }
            set
            {
                if ((this._IsCloudOnly != value))
                {
                    this.OnIsCloudOnlyChanging(value);
                    this.SendPropertyChanging();
                    this._IsCloudOnly = value;
                    this.SendPropertyChanged("IsCloudOnly");
                    this.OnIsCloudOnlyChanged();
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

    [global::System.Data.Linq.Mapping.DatabaseAttribute(Name = "broker_ts")]
    public partial class DataModelDataContext : System.Data.Linq.DataContext
    {
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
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

        public System.Data.Linq.Table<global::sdoc_lib.Models.GTD.GTD> GTD
        {
            get
            {
                return this.GetTable<global::sdoc_lib.Models.GTD.GTD>();
            }
        }

        public System.Data.Linq.Table<global::sdoc_lib.Models.GTD.KTS> KTS
        {
            get
            {
                return this.GetTable<global::sdoc_lib.Models.GTD.KTS>();
            }
        }

        public System.Data.Linq.Table<global::sdoc_lib.Models.GTD.DTS> DTS
        {
            get
            {
                return this.GetTable<global::sdoc_lib.Models.GTD.DTS>();
            }
        }

        public System.Data.Linq.Table<global::sdoc_lib.Models.GTD.KDT> KDT
        {
            get
            {
                return this.GetTable<global::sdoc_lib.Models.GTD.KDT>();
            }
        }

        public System.Data.Linq.Table<global::sdoc_lib.Models.GTD.PGC> PGC
        {
            get
            {
                return this.GetTable<global::sdoc_lib.Models.GTD.PGC>();
            }
        }

        public System.Data.Linq.Table<global::sdoc_lib.Models.GTD.GTD_small> GTD_small
        {
            get
            {
                return this.GetTable<global::sdoc_lib.Models.GTD.GTD_small>();
            }
        }
    }
}
#pragma warning restore 1591
