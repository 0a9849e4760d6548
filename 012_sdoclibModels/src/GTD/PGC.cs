/*
 * Maps one row of the dbo.PGC table to an object that LINQ to SQL can load, track and write back.
 * Each public property wraps a private field and is tied to a column by its ColumnAttribute, which
 * gives the SQL type and nullability. A setter does nothing when the new value equals the stored
 * one. Otherwise it raises PropertyChanging before the field is written and PropertyChanged with
 * the property name after. A DataContext that subscribes to these events can record the row as
 * modified and include it in the next SubmitChanges.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace sdoc_lib.Models.GTD
{
    /// <summary>
    /// The table name includes the schema, so queries and updates built from this class target
    /// dbo.PGC directly.
    /// </summary>
    [global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.PGC")]
    public class PGC : INotifyPropertyChanging, INotifyPropertyChanged
    {
        
        /// <summary>
        /// This single instance is shared by every PGC object and every property, because the
        /// changing notification carries no property name. Reusing it avoids allocating a new args
        /// object on each setter call.
        /// </summary>
        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
        
        /// <summary>
        /// Each private field below is the Storage named in its property's ColumnAttribute. LINQ to
        /// SQL writes these fields directly when it loads a row, so loading raises no change
        /// events.
        /// </summary>
        private System.Guid _ID;
        
        private int _OwnerType;
        
        private System.Guid _OwnerID;
        
        private System.Guid _UserID;
        
        private string _Name;
        
        private string _Comment;
        
        private System.DateTime _CreateDate;
        
        private int _SchemeVersion;
        
        private string _XmlProperties;
        
        private bool _CorrectSave;
        
        /// <summary>
        /// Nullable fields correspond to columns declared without NOT NULL; a database NULL loads
        /// as a null value here.
        /// </summary>
        private System.Nullable<System.DateTime> _PGCDate;
        
        private System.Nullable<int> _DocTypeID;
        
        private string _Direction;
        
        private string _Proc;
        
        private string _forwarder;
        
        private string _consignee;
        
        private System.Nullable<int> _CountGoody;
        
        private string _KeyNum;
        
        private string _Num;
        
        private string _DopInfo;
        
        private string _NUMID;
        
        private bool _IsDeleted;
        
        private System.Nullable<System.DateTime> _DeleteDate;
        
        private System.Nullable<long> _XmlCRC;
        
        private System.Nullable<System.DateTime> _ReportDate;
        
        private System.Nullable<int> _KDTReport;
        
        private System.Nullable<int> _DTuslovnijvipusk;
        
        private bool _VTO_sign;
        
        private string _g37;
        
        private bool _IsLocalChanged;
        
        private int _DocumentCloudVersion;
        /// <summary>
        /// The constructor sets nothing, so every field starts at its CLR default: empty Guids,
        /// zero ints, false bools and null strings and nullables.
        /// </summary>
        public PGC()
        {
        }
        
        /// <summary>
        /// ID is the only primary-key column, so LINQ to SQL uses it to identify the row when it
        /// updates or deletes. It keeps Guid.Empty unless the caller assigns a value before insert.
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
                // Guid equality compares all 16 bytes. Assigning the same ID again therefore
                // raises no events and does not mark the object as changed.
                if ((this._ID != value))
                {
                    // The changing event must fire while the field still holds its old value. A
                    // change tracker that copies the original state at this point needs that old
                    // value.
                    this.SendPropertyChanging();
                    this._ID = value;
                    // The name passed here must match the property name exactly, because
                    // subscribers use it to know which property changed.
                    this.SendPropertyChanged("ID");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OwnerType", DbType="Int NOT NULL")]
        public int OwnerType
        {
            get
            {
                return this._OwnerType;
            }
            set
            {
                if ((this._OwnerType != value))
                {
                    this.SendPropertyChanging();
                    this._OwnerType = value;
                    this.SendPropertyChanged("OwnerType");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OwnerID", DbType="UniqueIdentifier NOT NULL")]
        public System.Guid OwnerID
        {
            get
            {
                return this._OwnerID;
            }
            set
            {
                if ((this._OwnerID != value))
                {
                    this.SendPropertyChanging();
                    this._OwnerID = value;
                    this.SendPropertyChanged("OwnerID");
                }
            }
        }
        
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
                    this.SendPropertyChanging();
                    this._UserID = value;
                    this.SendPropertyChanged("UserID");
                }
            }
        }
        
        /// <summary>
        /// The NVarChar(100) length is declared in the mapping only. The setter does not check it,
        /// so a longer string is accepted here and any limit is applied by the database on submit.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Name", DbType="NVarChar(100)")]
        public string Name
        {
            get
            {
                return this._Name;
            }
            set
            {
                // String != compares by value with ordinal rules. Null and the empty string count
                // as different, so switching between them raises both events.
                if ((this._Name != value))
                {
                    this.SendPropertyChanging();
                    this._Name = value;
                    this.SendPropertyChanged("Name");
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
                if ((this._Comment != value))
                {
                    this.SendPropertyChanging();
                    this._Comment = value;
                    this.SendPropertyChanged("Comment");
                }
            }
        }
        
        /// <summary>
        /// CreateDate is NOT NULL and starts at DateTime.MinValue (year 1), which is outside the
        /// SQL Server datetime range of 1753 to 9999. A caller should set it before the row is
        /// inserted.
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
        
        /// <summary>
        /// The xml type cannot be compared with = in T-SQL. UpdateCheck.Never keeps this column out
        /// of the optimistic-concurrency WHERE clause that LINQ to SQL builds when it updates a
        /// row.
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
                // The comparison is on the raw string. XML that means the same thing but differs
                // in whitespace or attribute order still counts as a change.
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
        /// For Nullable values, != is lifted. Null compared with null counts as equal and raises
        /// nothing, while null to a date or a date to null counts as a change.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PGCDate", DbType="DateTime")]
        public System.Nullable<System.DateTime> PGCDate
        {
            get
            {
                return this._PGCDate;
            }
            set
            {
                if ((this._PGCDate != value))
                {
                    this.SendPropertyChanging();
                    this._PGCDate = value;
                    this.SendPropertyChanged("PGCDate");
                }
            }
        }
        
        /// <summary>
        /// As with the other nullable ints, null and 0 are distinct values here. Moving from null
        /// to 0 raises both events.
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
                    this.SendPropertyChanging();
                    this._DocTypeID = value;
                    this.SendPropertyChanged("DocTypeID");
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
        /// PROC is a reserved keyword in T-SQL, so the column name is bracketed in Name. The
        /// property and storage field keep the plain name.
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
        /// This property and consignee are lowercase, and that spelling is used in both the mapping
        /// and the change notification. The string passed to SendPropertyChanged must keep the same
        /// case.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_forwarder", DbType="NVarChar(200)")]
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
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_consignee", DbType="NVarChar(200)")]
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
        /// NChar is fixed-length, so SQL Server pads stored values with spaces. Storing "123" reads
        /// back as "123" followed by 17 spaces. Assigning the unpadded "123" to a loaded object
        /// then counts as a change under ordinal comparison.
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
        /// Num is also NChar(20) and has the same trailing-space padding on values read back from
        /// the database.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Num", DbType="NChar(20)")]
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
        /// NUMID is variable-length NVarChar(13), so unlike KeyNum and Num its values come back
        /// without padding.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_NUMID", DbType="NVarChar(13)")]
        public string NUMID
        {
            get
            {
                return this._NUMID;
            }
            set
            {
                if ((this._NUMID != value))
                {
                    this.SendPropertyChanging();
                    this._NUMID = value;
                    this.SendPropertyChanged("NUMID");
                }
            }
        }
        
        /// <summary>
        /// IsDeleted and DeleteDate are independent properties. Setting one does not touch the
        /// other, so a caller that wants both updated must assign each of them.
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
        
        /// <summary>
        /// DeleteDate is nullable while IsDeleted is not. A false IsDeleted can sit alongside a
        /// non-null DeleteDate if the caller leaves it that way.
        /// </summary>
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
        /// XmlCRC is a nullable 64-bit value mapped to BigInt. Nothing in this class computes it
        /// from XmlProperties, so changing XmlProperties leaves it as it was.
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
        /// SmallDateTime stores values to the minute and covers 1900 to 2079. Seconds in a value
        /// written here are rounded by the server, so a value read back can differ from the one
        /// assigned.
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
        /// VTO_sign is NOT NULL Bit, so it is always stored as true or false and defaults to false
        /// on a new object.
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
        /// SQL type names are not case-sensitive, so the lowercase DbType here means the same as
        /// "Bit NOT NULL" on the other bool columns.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_IsLocalChanged", DbType="bit not null")]
        public bool IsLocalChanged
        {
            get
            {
                return this._IsLocalChanged;
            }
            set
            {
                if ((this._IsLocalChanged != value))
                {
                    this.SendPropertyChanging();
                    this._IsLocalChanged = value;
                    this.SendPropertyChanged("IsLocalChanged");
                }
            }
        }
        
        /// <summary>
        /// DocumentCloudVersion is a plain NOT NULL int that starts at 0. Nothing in this class
        /// increments it; callers assign it like any other property.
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
        
        /// <summary>
        /// A LINQ to SQL DataContext can subscribe here to learn that a tracked object is about to
        /// change.
        /// </summary>
        public event PropertyChangingEventHandler PropertyChanging;
        
        /// <summary>
        /// Data-binding clients and change trackers subscribe here to get the name of each property
        /// after its value has changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        
        /// <summary>
        /// The null check skips the event when nothing is subscribed. It is virtual, so a derived
        /// class can override it to add work before each change.
        /// </summary>
        protected virtual void SendPropertyChanging()
        {
            if ((this.PropertyChanging != null))
            {
                // The shared args carry an empty property name, so a handler of this event cannot
                // tell which property is about to change.
                this.PropertyChanging(this, emptyChangingEventArgs);
            }
        }
        
        /// <summary>
        /// It runs only after the field has been assigned, so a handler that reads the property
        /// sees the new value.
        /// </summary>
        protected virtual void SendPropertyChanged(String propertyName)
        {
            if ((this.PropertyChanged != null))
            {
                // A new args object is created on each call because, unlike the changing event, it
                // carries the specific property name.
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
