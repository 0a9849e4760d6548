/*
 * Maps one row of the dbo.GTD table to an object that LINQ to SQL can load, track and write back.
 * Each scalar setter compares the new value with the stored field and, only if they differ, raises
 * PropertyChanging with a shared empty-name argument, stores the value, then raises
 * PropertyChanged with the property name. Two one-to-many collections (DTS, KDT) and two single
 * references (KTS, PGC) are all joined from this object's ID to the other side's OwnerID. The
 * collections' attach and detach callbacks keep each child's GTD back-reference in step. ID cannot
 * change once KTS or PGC has been loaded or assigned.
 */
#pragma warning disable 1591

namespace sdoc_lib.Models.GTD
{
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	using System.Data;
	using System.Linq.Expressions;
	using System.ComponentModel;
	using System;

	/// <summary>
	/// Binds the class to the dbo.GTD table, so a DataContext table of GTD reads and writes rows
	/// there. Each ColumnAttribute below names its backing field through Storage, and LINQ to SQL
	/// writes that field directly when it materializes a row. Renaming a field therefore also
	/// requires changing the matching Storage string.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.GTD")]
	public class GTD : INotifyPropertyChanging, INotifyPropertyChanged
	{
		/// <summary>
		/// One shared, immutable instance with an empty property name is passed on every
		/// PropertyChanging call, so no allocation happens per setter. Handlers learn only that
		/// some property of this object is about to change, not which one.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		/// <summary>
		/// Backing fields for the mapped columns follow. Value-type fields mapped to NOT NULL
		/// columns start at their defaults (0, false, Guid.Empty, DateTime.MinValue) until a row is
		/// loaded or a setter runs.
		/// </summary>
		private string _Name;

		private System.DateTime _CreateDate;

		private int _SchemeVersion;

		private string _Comment;

		private string _XmlProperties;

		private bool _CorrectSave;

		private System.Guid _ID;

		private byte _GTDType;

		private System.Nullable<System.DateTime> _GTDDate;

		private System.Nullable<int> _DocTypeID;

		private System.Nullable<System.Guid> _UserID;

		private string _Direction;

		private string _Proc;

		private string _forwarder;

		private string _consignee;

		private System.Nullable<int> _CountGoody;

		private string _KeyNum;

		private string _Num;

		private string _DopInfo;

		private int _Status;

		private string _NumID;

		private string _Dispatcher;

		private string _SubCode;

		private System.Nullable<System.DateTime> _ExecutionDate;

		private string _Wagons;

		private string _Containers;

		private string _ConsigneeSV;

		private string _ForwarderSV;

		private string _InvoiceNumber;

		private string _GoodDescription;

		private string _Version;

		private System.Nullable<decimal> _TotalCustomsCost;

		private System.Nullable<decimal> _TotalWeightNetto;

		private bool _IsDeleted;

		private System.Nullable<System.DateTime> _DeleteDate;

		private string _Tnved;

		private int _IntVersion;

		private System.Nullable<long> _XmlCRC;

		private System.Nullable<System.DateTime> _ReportDate;

		private System.Nullable<System.Guid> _RefDocumentID;

		private System.Nullable<int> _KDTReport;

		private System.Nullable<int> _DTuslovnijvipusk;

		private bool _VTO_sign;

		private string _g37;

		private string _G7_STR;

		private string _G9_STR;

		private bool _IsCloudOnly;

		private int _DocumentCloudVersion;

		private int _SyncStatus;

		private string _Hashes;

		private bool _Released;

		private bool _IsStatusSynchronized;

		private System.Nullable<System.DateTime> _SyncDocumentCloudDateModified;

		private int _SyncDocumentCloudVersion;

		private bool _IsLocalChangedOnly;

		private System.Nullable<System.DateTime> _DateModified;

		private bool _DTSExists;

		private bool _KDTExists;

		private bool _PGCExists;

		private string _OwnerBIN;

		/// <summary>
		/// Child rows whose OwnerID equals this ID; see the DTS association attribute below.
		/// </summary>
		private EntitySet<DTS> _DTS;

		private EntitySet<KDT> _KDT;

		/// <summary>
		/// Single related KTS entity, joined on ID = OwnerID; it is loaded on first access unless
		/// already assigned.
		/// </summary>
		private EntityRef<KTS> _KTS;

		private EntityRef<PGC> _PGC;

		/// <summary>
		/// Every instance, whether built by user code or by LINQ to SQL when reading a row, gets
		/// both collections wired to the attach and detach callbacks at the bottom of the class.
		/// Adding a child to DTS or KDT then runs attach_*, and removing one runs detach_*.
		/// </summary>
		public GTD()
		{
			this._DTS = new EntitySet<DTS>(new Action<DTS>(this.attach_DTS), new Action<DTS>(this.detach_DTS));
			this._KDT = new EntitySet<KDT>(new Action<KDT>(this.attach_KDT), new Action<KDT>(this.detach_KDT));
			// A default EntityRef holds no loaded or assigned value, so HasLoadedOrAssignedValue
			// is false and the ID setter stays usable until KTS or PGC is read or assigned.
			this._KTS = default(EntityRef<KTS>);
			this._PGC = default(EntityRef<PGC>);
		}

		/// <summary>
		/// The column is NOT NULL and limited to 100 characters, so the database rejects a null or
		/// longer Name when changes are submitted.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Name", DbType="NVarChar(100) NOT NULL", CanBeNull=false)]
		public string Name
		{
			get
			{
				return this._Name;
			}
			set
			{
				// String != compares contents, so assigning an equal string raises no events and
				// leaves the entity unmarked for update.
				if ((this._Name != value))
				{
					// PropertyChanging has to come before the field write, so that a change
					// tracker listening to it can copy the original values while they are still
					// unchanged.
					this.SendPropertyChanging();
					this._Name = value;
					this.SendPropertyChanged("Name");
				}
			}
		}

		/// <summary>
		/// A new GTD holds DateTime.MinValue here, and that is below the SQL Server datetime
		/// minimum (1753-01-01). Set a real date before inserting, or the server will refuse the
		/// row.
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
					this.SendPropertyChanging();
					this._CreateDate = value;
					this.SendPropertyChanged("CreateDate");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_SchemeVersion", DbType="Int NOT NULL")]
		public int SchemeVersion
		{
			get
			{
				return this._SchemeVersion;
			}
			set
			{
				if ((this._SchemeVersion != value))
				{
					this.SendPropertyChanging();
					this._SchemeVersion = value;
					this.SendPropertyChanged("SchemeVersion");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Comment", DbType="NVarChar(2000)")]
		public string Comment
		{
			get
			{
				return this._Comment;
			}
			set
			{
				if ((this._Comment != value))
				{
					this.SendPropertyChanging();
					this._Comment = value;
					this.SendPropertyChanged("Comment");
				}
			}
		}

		/// <summary>
		/// UpdateCheck.Never leaves this xml column out of the optimistic-concurrency WHERE clause
		/// on updates and deletes. SQL Server cannot compare xml values with =, so checking the
		/// column is not possible.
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
					this.SendPropertyChanging();
					this._XmlProperties = value;
					this.SendPropertyChanged("XmlProperties");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CorrectSave", DbType="Bit NOT NULL")]
		public bool CorrectSave
		{
			get
			{
				return this._CorrectSave;
			}
			set
			{
				if ((this._CorrectSave != value))
				{
					this.SendPropertyChanging();
					this._CorrectSave = value;
					this.SendPropertyChanged("CorrectSave");
				}
			}
		}

		/// <summary>
		/// Primary key. The DataContext uses it to identify the entity, and both KTS and PGC join
		/// on it.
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
					// KTS and PGC are joined through this ID, so changing it after either one is
					// loaded or assigned would leave the key and the held reference disagreeing.
					// LINQ to SQL's ForeignKeyReferenceAlreadyHasValueException is thrown before
					// any event is raised or the field changes. Give ID its final value before
					// touching those references.
					if ((this._KTS.HasLoadedOrAssignedValue || this._PGC.HasLoadedOrAssignedValue))
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._ID = value;
					this.SendPropertyChanged("ID");
				}
			}
		}

		/// <summary>
		/// tinyint maps to byte, so only 0 to 255 fit here.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_GTDType", DbType="TinyInt NOT NULL")]
		public byte GTDType
		{
			get
			{
				return this._GTDType;
			}
			set
			{
				if ((this._GTDType != value))
				{
					this.SendPropertyChanging();
					this._GTDType = value;
					this.SendPropertyChanged("GTDType");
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
				// Lifted != on Nullable treats two nulls as equal and null against any date as
				// different. Clearing an already null GTDDate raises nothing, while setting it
				// from null to a date raises both events.
				if ((this._GTDDate != value))
				{
					this.SendPropertyChanging();
					this._GTDDate = value;
					this.SendPropertyChanged("GTDDate");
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
				// Same nullable comparison as GTDDate: null to null is no change, and null to 0 is
				// a change.
				if ((this._DocTypeID != value))
				{
					this.SendPropertyChanging();
					this._DocTypeID = value;
					this.SendPropertyChanged("DocTypeID");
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
					this.SendPropertyChanging();
					this._UserID = value;
					this.SendPropertyChanged("UserID");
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
					this.SendPropertyChanging();
					this._Direction = value;
					this.SendPropertyChanged("Direction");
				}
			}
		}

		/// <summary>
		/// The column name is bracketed because PROC is a reserved T-SQL keyword and could not
		/// appear bare in generated SQL.
		/// </summary>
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
					this.SendPropertyChanging();
					this._Proc = value;
					this.SendPropertyChanged("Proc");
				}
			}
		}

		/// <summary>
		/// The property name is lowercase, and the string passed to SendPropertyChanged matches it
		/// exactly. A rename must change both, or bindings listening for the old name will stop
		/// updating.
		/// </summary>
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
					this.SendPropertyChanging();
					this._forwarder = value;
					this.SendPropertyChanged("forwarder");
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
					this.SendPropertyChanging();
					this._consignee = value;
					this.SendPropertyChanged("consignee");
				}
			}
		}

		/// <summary>
		/// Nullable count column: null and 0 are distinct values, and the setter treats a change
		/// between them as a change.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CountGoody", DbType="Int")]
		public System.Nullable<int> CountGoody
		{
			get
			{
				return this._CountGoody;
			}
			set
			{
				if ((this._CountGoody != value))
				{
					this.SendPropertyChanging();
					this._CountGoody = value;
					this.SendPropertyChanged("CountGoody");
				}
			}
		}

		/// <summary>
		/// nchar(20) is fixed-length, so SQL Server pads stored values with trailing spaces. For
		/// example, "A1" is stored and read back as "A1" followed by 18 spaces. Assigning the
		/// unpadded "A1" later to a loaded entity therefore counts as a change.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_KeyNum", DbType="NChar(20)")]
		public string KeyNum
		{
			get
			{
				return this._KeyNum;
			}
			set
			{
				if ((this._KeyNum != value))
				{
					this.SendPropertyChanging();
					this._KeyNum = value;
					this.SendPropertyChanged("KeyNum");
				}
			}
		}

		/// <summary>
		/// Fixed-length 30 characters with the same trailing-space padding as KeyNum. Values longer
		/// than 30 characters are refused by the server.
		/// </summary>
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
					this.SendPropertyChanging();
					this._Num = value;
					this.SendPropertyChanged("Num");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DopInfo", DbType="NVarChar(200)")]
		public string DopInfo
		{
			get
			{
				return this._DopInfo;
			}
			set
			{
				if ((this._DopInfo != value))
				{
					this.SendPropertyChanging();
					this._DopInfo = value;
					this.SendPropertyChanged("DopInfo");
				}
			}
		}

		/// <summary>
		/// Status is a NOT NULL int, so a new entity starts at 0 unless it is set.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Status", DbType="Int NOT NULL")]
		public int Status
		{
			get
			{
				return this._Status;
			}
			set
			{
				if ((this._Status != value))
				{
					this.SendPropertyChanging();
					this._Status = value;
					this.SendPropertyChanged("Status");
				}
			}
		}

		/// <summary>
		/// Another nchar(20) column, padded like KeyNum.
		/// </summary>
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
					this.SendPropertyChanging();
					this._NumID = value;
					this.SendPropertyChanged("NumID");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Dispatcher", DbType="NVarChar(250)")]
		public string Dispatcher
		{
			get
			{
				return this._Dispatcher;
			}
			set
			{
				if ((this._Dispatcher != value))
				{
					this.SendPropertyChanging();
					this._Dispatcher = value;
					this.SendPropertyChanged("Dispatcher");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_SubCode", DbType="NVarChar(50)")]
		public string SubCode
		{
			get
			{
				return this._SubCode;
			}
			set
			{
				if ((this._SubCode != value))
				{
					this.SendPropertyChanging();
					this._SubCode = value;
					this.SendPropertyChanged("SubCode");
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
					this.SendPropertyChanging();
					this._ExecutionDate = value;
					this.SendPropertyChanged("ExecutionDate");
				}
			}
		}

		/// <summary>
		/// ntext cannot be compared in a WHERE clause, so this column and the other NText ones
		/// below are left out of concurrency checks with UpdateCheck.Never.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Wagons", DbType="NText", UpdateCheck=UpdateCheck.Never)]
		public string Wagons
		{
			get
			{
				return this._Wagons;
			}
			set
			{
				if ((this._Wagons != value))
				{
					this.SendPropertyChanging();
					this._Wagons = value;
					this.SendPropertyChanged("Wagons");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Containers", DbType="NText", UpdateCheck=UpdateCheck.Never)]
		public string Containers
		{
			get
			{
				return this._Containers;
			}
			set
			{
				if ((this._Containers != value))
				{
					this.SendPropertyChanging();
					this._Containers = value;
					this.SendPropertyChanged("Containers");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ConsigneeSV", DbType="NText", UpdateCheck=UpdateCheck.Never)]
		public string ConsigneeSV
		{
			get
			{
				return this._ConsigneeSV;
			}
			set
			{
				if ((this._ConsigneeSV != value))
				{
					this.SendPropertyChanging();
					this._ConsigneeSV = value;
					this.SendPropertyChanged("ConsigneeSV");
				}
			}
		}

		/// <summary>
		/// NText column, excluded from concurrency checks for the same reason as Wagons.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ForwarderSV", DbType="NText", UpdateCheck=UpdateCheck.Never)]
		public string ForwarderSV
		{
			get
			{
				return this._ForwarderSV;
			}
			set
			{
				if ((this._ForwarderSV != value))
				{
					this.SendPropertyChanging();
					this._ForwarderSV = value;
					this.SendPropertyChanged("ForwarderSV");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_InvoiceNumber", DbType="NText", UpdateCheck=UpdateCheck.Never)]
		public string InvoiceNumber
		{
			get
			{
				return this._InvoiceNumber;
			}
			set
			{
				if ((this._InvoiceNumber != value))
				{
					this.SendPropertyChanging();
					this._InvoiceNumber = value;
					this.SendPropertyChanged("InvoiceNumber");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_GoodDescription", DbType="NVarChar(1000)")]
		public string GoodDescription
		{
			get
			{
				return this._GoodDescription;
			}
			set
			{
				if ((this._GoodDescription != value))
				{
					this.SendPropertyChanging();
					this._GoodDescription = value;
					this.SendPropertyChanged("GoodDescription");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Version", DbType="NVarChar(20)")]
		public string Version
		{
			get
			{
				return this._Version;
			}
			set
			{
				if ((this._Version != value))
				{
					this.SendPropertyChanging();
					this._Version = value;
					this.SendPropertyChanged("Version");
				}
			}
		}

		/// <summary>
		/// decimal(24,2) keeps two fractional digits, and SQL Server rounds on conversion. For
		/// example, 12.345 is stored and read back as 12.35, so a reload can differ from what was
		/// set.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TotalCustomsCost", DbType="Decimal(24,2)")]
		public System.Nullable<decimal> TotalCustomsCost
		{
			get
			{
				return this._TotalCustomsCost;
			}
			set
			{
				if ((this._TotalCustomsCost != value))
				{
					this.SendPropertyChanging();
					this._TotalCustomsCost = value;
					this.SendPropertyChanged("TotalCustomsCost");
				}
			}
		}

		/// <summary>
		/// Five fractional digits are kept, so 1.234567 comes back as 1.23457.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TotalWeightNetto", DbType="Decimal(24,5)")]
		public System.Nullable<decimal> TotalWeightNetto
		{
			get
			{
				return this._TotalWeightNetto;
			}
			set
			{
				if ((this._TotalWeightNetto != value))
				{
					this.SendPropertyChanging();
					this._TotalWeightNetto = value;
					this.SendPropertyChanged("TotalWeightNetto");
				}
			}
		}

		/// <summary>
		/// This setter does not touch DeleteDate, and the DeleteDate setter does not touch
		/// IsDeleted. Code that marks a deletion has to set each one itself.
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
					this.SendPropertyChanging();
					this._IsDeleted = value;
					this.SendPropertyChanged("IsDeleted");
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
					this.SendPropertyChanging();
					this._DeleteDate = value;
					this.SendPropertyChanged("DeleteDate");
				}
			}
		}

		/// <summary>
		/// Another NText column excluded from concurrency checks.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Tnved", DbType="NText", UpdateCheck=UpdateCheck.Never)]
		public string Tnved
		{
			get
			{
				return this._Tnved;
			}
			set
			{
				if ((this._Tnved != value))
				{
					this.SendPropertyChanging();
					this._Tnved = value;
					this.SendPropertyChanged("Tnved");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_IntVersion", DbType="Int NOT NULL")]
		public int IntVersion
		{
			get
			{
				return this._IntVersion;
			}
			set
			{
				if ((this._IntVersion != value))
				{
					this.SendPropertyChanging();
					this._IntVersion = value;
					this.SendPropertyChanged("IntVersion");
				}
			}
		}

		/// <summary>
		/// Nullable 64-bit value. Nothing in this class computes it from XmlProperties, so a caller
		/// that changes one must update the other itself.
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
					this.SendPropertyChanging();
					this._XmlCRC = value;
					this.SendPropertyChanged("XmlCRC");
				}
			}
		}

		/// <summary>
		/// smalldatetime stores only whole minutes, from 1900-01-01 to 2079-06-06. Seconds are
		/// rounded, so 10:15:29 is stored as 10:15 and 10:15:30 as 10:16. Dates outside that range
		/// are refused.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ReportDate", DbType="SmallDateTime")]
		public System.Nullable<System.DateTime> ReportDate
		{
			get
			{
				return this._ReportDate;
			}
			set
			{
				if ((this._ReportDate != value))
				{
					this.SendPropertyChanging();
					this._ReportDate = value;
					this.SendPropertyChanged("ReportDate");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RefDocumentID", DbType="UniqueIdentifier")]
		public System.Nullable<System.Guid> RefDocumentID
		{
			get
			{
				return this._RefDocumentID;
			}
			set
			{
				if ((this._RefDocumentID != value))
				{
					this.SendPropertyChanging();
					this._RefDocumentID = value;
					this.SendPropertyChanged("RefDocumentID");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_KDTReport", DbType="Int")]
		public System.Nullable<int> KDTReport
		{
			get
			{
				return this._KDTReport;
			}
			set
			{
				if ((this._KDTReport != value))
				{
					this.SendPropertyChanging();
					this._KDTReport = value;
					this.SendPropertyChanged("KDTReport");
				}
			}
		}

		/// <summary>
		/// Nullable int column; the setter's change check works like the other nullable ints.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DTuslovnijvipusk", DbType="Int")]
		public System.Nullable<int> DTuslovnijvipusk
		{
			get
			{
				return this._DTuslovnijvipusk;
			}
			set
			{
				if ((this._DTuslovnijvipusk != value))
				{
					this.SendPropertyChanging();
					this._DTuslovnijvipusk = value;
					this.SendPropertyChanged("DTuslovnijvipusk");
				}
			}
		}

		/// <summary>
		/// A NOT NULL bit, false on a new entity.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_VTO_sign", DbType="Bit NOT NULL")]
		public bool VTO_sign
		{
			get
			{
				return this._VTO_sign;
			}
			set
			{
				if ((this._VTO_sign != value))
				{
					this.SendPropertyChanging();
					this._VTO_sign = value;
					this.SendPropertyChanged("VTO_sign");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_g37", DbType="NVarChar(10)")]
		public string g37
		{
			get
			{
				return this._g37;
			}
			set
			{
				if ((this._g37 != value))
				{
					this.SendPropertyChanging();
					this._g37 = value;
					this.SendPropertyChanged("g37");
				}
			}
		}

		/// <summary>
		/// DbType is read without regard to case, so NVARCHAR here and nvarchar elsewhere describe
		/// the same type.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_G7_STR", DbType="NVARCHAR(20)")]
		public string G7_STR
		{
			get
			{
				return this._G7_STR;
			}
			set
			{
				if ((this._G7_STR != value))
				{
					this.SendPropertyChanging();
					this._G7_STR = value;
					this.SendPropertyChanged("G7_STR");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_G9_STR", DbType="NVARCHAR(1000)")]
		public string G9_STR
		{
			get
			{
				return this._G9_STR;
			}
			set
			{
				if ((this._G9_STR != value))
				{
					this.SendPropertyChanging();
					this._G9_STR = value;
					this.SendPropertyChanged("G9_STR");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_IsCloudOnly", DbType="Bit NOT NULL")]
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
					this.SendPropertyChanging();
					this._IsCloudOnly = value;
					this.SendPropertyChanged("IsCloudOnly");
				}
			}
		}

		/// <summary>
		/// The lowercase "int not null" is equivalent to "Int NOT NULL" in the other attributes.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DocumentCloudVersion", DbType="int not null")]
		public int DocumentCloudVersion
		{
			get
			{
				return this._DocumentCloudVersion;
			}
			set
			{
				if ((this._DocumentCloudVersion != value))
				{
					this.SendPropertyChanging();
					this._DocumentCloudVersion = value;
					this.SendPropertyChanged("DocumentCloudVersion");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_SyncStatus", DbType="int not null")]
		public int SyncStatus
		{
			get
			{
				return this._SyncStatus;
			}
			set
			{
				if ((this._SyncStatus != value))
				{
					this.SendPropertyChanging();
					this._SyncStatus = value;
					this.SendPropertyChanged("SyncStatus");
				}
			}
		}

		/// <summary>
		/// No UpdateCheck is given, so this nvarchar(max) column falls under LINQ to SQL's default
		/// and takes part in the concurrency check on update.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Hashes", DbType="nvarchar(max)")]
		public string Hashes
		{
			get
			{
				return this._Hashes;
			}
			set
			{
				if ((this._Hashes != value))
				{
					this.SendPropertyChanging();
					this._Hashes = value;
					this.SendPropertyChanged("Hashes");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Released", DbType="bit not null")]
		public bool Released
		{
			get
			{
				return this._Released;
			}
			set
			{
				if ((this._Released != value))
				{
					this.SendPropertyChanging();
					this._Released = value;
					this.SendPropertyChanged("Released");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_IsStatusSynchronized", DbType="bit not null")]
		public bool IsStatusSynchronized
		{
			get
			{
				return this._IsStatusSynchronized;
			}
			set
			{
				if ((this._IsStatusSynchronized != value))
				{
					this.SendPropertyChanging();
					this._IsStatusSynchronized = value;
					this.SendPropertyChanged("IsStatusSynchronized");
				}
			}
		}

		/// <summary>
		/// datetime2(7) keeps 100-nanosecond precision and the whole .NET DateTime range, so values
		/// survive a round trip unchanged, unlike the datetime columns.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_SyncDocumentCloudDateModified", DbType="datetime2(7)")]
		public System.Nullable<System.DateTime> SyncDocumentCloudDateModified
		{
			get
			{
				return this._SyncDocumentCloudDateModified;
			}
			set
			{
				if ((this._SyncDocumentCloudDateModified != value))
				{
					this.SendPropertyChanging();
					this._SyncDocumentCloudDateModified = value;
					this.SendPropertyChanged("SyncDocumentCloudDateModified");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_SyncDocumentCloudVersion", DbType="int not null")]
		public int SyncDocumentCloudVersion
		{
			get
			{
				return this._SyncDocumentCloudVersion;
			}
			set
			{
				if ((this._SyncDocumentCloudVersion != value))
				{
					this.SendPropertyChanging();
					this._SyncDocumentCloudVersion = value;
					this.SendPropertyChanged("SyncDocumentCloudVersion");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_IsLocalChangedOnly", DbType="bit not null")]
		public bool IsLocalChangedOnly
		{
			get
			{
				return this._IsLocalChangedOnly;
			}
			set
			{
				if ((this._IsLocalChangedOnly != value))
				{
					this.SendPropertyChanging();
					this._IsLocalChangedOnly = value;
					this.SendPropertyChanged("IsLocalChangedOnly");
				}
			}
		}

		/// <summary>
		/// datetime rounds to steps of about 3 milliseconds (.000, .003, .007). A value set to
		/// 12:00:00.001 comes back as 12:00:00.000, so a reloaded DateModified may not equal the
		/// DateTime that was assigned.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DateModified", DbType="datetime")]
		public System.Nullable<System.DateTime> DateModified
		{
			get
			{
				return this._DateModified;
			}
			set
			{
				if ((this._DateModified != value))
				{
					this.SendPropertyChanging();
					this._DateModified = value;
					this.SendPropertyChanged("DateModified");
				}
			}
		}

		/// <summary>
		/// A stored flag. No code here derives it from whether DTS has entries, so it is kept in
		/// step only by whatever sets it.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DTSExists", DbType="bit not null")]
		public bool DTSExists
		{
			get
			{
				return this._DTSExists;
			}
			set
			{
				if ((this._DTSExists != value))
				{
					this.SendPropertyChanging();
					this._DTSExists = value;
					this.SendPropertyChanged("DTSExists");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_KDTExists", DbType="bit not null")]
		public bool KDTExists
		{
			get
			{
				return this._KDTExists;
			}
			set
			{
				if ((this._KDTExists != value))
				{
					this.SendPropertyChanging();
					this._KDTExists = value;
					this.SendPropertyChanged("KDTExists");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PGCExists", DbType="bit not null")]
		public bool PGCExists
		{
			get
			{
				return this._PGCExists;
			}
			set
			{
				if ((this._PGCExists != value))
				{
					this.SendPropertyChanging();
					this._PGCExists = value;
					this.SendPropertyChanged("PGCExists");
				}
			}
		}

		/// <summary>
		/// char(12) is fixed-length and non-Unicode. Shorter values come back padded with spaces,
		/// and characters outside the database code page may not survive storage.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OwnerBIN", DbType="char(12)")]
		public string OwnerBIN
		{
			get
			{
				return this._OwnerBIN;
			}
			set
			{
				if ((this._OwnerBIN != value))
				{
					this.SendPropertyChanging();
					this._OwnerBIN = value;
					this.SendPropertyChanged("OwnerBIN");
				}
			}
		}

		/// <summary>
		/// One-to-many: each DTS whose OwnerID equals this ID belongs to this set. The set is
		/// filled on first access unless loading was configured otherwise on the DataContext.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="GTD_DTS", Storage="_DTS", ThisKey="ID", OtherKey="OwnerID")]
		public EntitySet<DTS> DTS
		{
			get
			{
				return this._DTS;
			}
			set
			{
				// Assign replaces the contents of the existing set instead of swapping in the
				// given instance. That keeps the constructor's attach and detach callbacks, which
				// then run for the entities added and removed.
				this._DTS.Assign(value);
			}
		}

		/// <summary>
		/// Same shape as DTS: KDT rows whose OwnerID equals this ID, kept in step by attach_KDT and
		/// detach_KDT.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="GTD_KDT", Storage="_KDT", ThisKey="ID", OtherKey="OwnerID")]
		public EntitySet<KDT> KDT
		{
			get
			{
				return this._KDT;
			}
			set
			{
				this._KDT.Assign(value);
			}
		}

		/// <summary>
		/// IsForeignKey marks this side as holding the key, with this ID matched against
		/// KTS.OwnerID. Reading the property loads the related KTS if needed, and either reading or
		/// assigning it makes HasLoadedOrAssignedValue true, which locks the ID setter.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="KTS_GTD", Storage="_KTS", ThisKey="ID", OtherKey="OwnerID", IsForeignKey=true)]
		public KTS KTS
		{
			get
			{
				return this._KTS.Entity;
			}
			set
			{
				// Only a different instance raises events. Assigning this setter changes only this
				// side and leaves the KTS object's own properties as they are.
				if ((this._KTS.Entity != value))
				{
					this.SendPropertyChanging();
					this._KTS.Entity = value;
					this.SendPropertyChanged("KTS");
				}
			}
		}

		/// <summary>
		/// Same arrangement as KTS: ID matched to PGC.OwnerID, loaded on first read, and locking ID
		/// once loaded or assigned.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="PGC_GTD", Storage="_PGC", ThisKey="ID", OtherKey="OwnerID", IsForeignKey=true)]
		public PGC PGC
		{
			get
			{
				return this._PGC.Entity;
			}
			set
			{
				if ((this._PGC.Entity != value))
				{
					this.SendPropertyChanging();
					this._PGC.Entity = value;
					this.SendPropertyChanged("PGC");
				}
			}
		}

		/// <summary>
		/// Raised with an empty property name before any mapped property or child collection
		/// changes; see emptyChangingEventArgs.
		/// </summary>
		public event PropertyChangingEventHandler PropertyChanging;

		/// <summary>
		/// Raised after a scalar or reference property changes, carrying that property's name. The
		/// attach and detach callbacks do not raise it.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Virtual so a derived class can extend the notification. The null check means nothing
		/// happens when no one has subscribed.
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
				// A new argument object is built on each call because it carries the property
				// name, unlike the shared changing argument.
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		/// <summary>
		/// Called by the DTS EntitySet when an entity is added. It first raises PropertyChanging on
		/// this GTD so a tracker records this parent as touched, then points the child's GTD
		/// reference back here.
		/// </summary>
		private void attach_DTS(DTS entity)
		{
			this.SendPropertyChanging();
			entity.GTD = this;
		}

		private void detach_DTS(DTS entity)
		{
			// Called when a DTS is removed from the set. Clearing the child's GTD reference undoes
			// what attach_DTS set.
			this.SendPropertyChanging();
			entity.GTD = null;
		}

		/// <summary>
		/// KDT counterpart of attach_DTS: announces the change on this GTD, then sets the added
		/// child's back-reference.
		/// </summary>
		private void attach_KDT(KDT entity)
		{
			this.SendPropertyChanging();
			entity.GTD = this;
		}

		/// <summary>
		/// KDT counterpart of detach_DTS: announces the change, then clears the removed child's
		/// back-reference.
		/// </summary>
		private void detach_KDT(KDT entity)
		{
			this.SendPropertyChanging();
			entity.GTD = null;
		}
	}
}
#pragma warning restore 1591
