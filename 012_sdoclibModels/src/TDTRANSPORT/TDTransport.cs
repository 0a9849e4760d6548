/*
 * Maps one row of dbo.TDTransport to an object that LINQ to SQL can track and that Newtonsoft.Json
 * writes to and reads from the export files. Each setter does nothing when the value is unchanged.
 * Otherwise it raises PropertyChanging, stores the value and raises PropertyChanged with the
 * property name, which lets a DataContext record the change for SubmitChanges.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Data.SqlClient;
using System.Xml.Serialization;

namespace sdoc_lib.Models.TDTRANSPORT
{
    [Table(Name = "dbo.TDTransport")]
    public class TDTransport : INotifyPropertyChanging, INotifyPropertyChanged
    {
        /// <summary>
        /// One shared instance is raised for every PropertyChanging event, so handlers are not told
        /// which property is about to change.
        /// </summary>
        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
        private Guid _ID;
        private bool _IsImport;
        private string _G4FullName;
        private string _XMLProperties;
        private Guid _UserID;
        private DateTime _CreateDate;
        private DateTime? _Date;

        public TDTransport()
        {
        }

        /// <summary>
        /// Primary key. Deserialize looks up existing rows by it and must delete an existing row
        /// before it inserts a record with the same ID.
        /// </summary>
        [Column(Storage = "_ID", DbType = "UniqueIdentifier NOT NULL", IsPrimaryKey = true)]
        public Guid ID
        {
            get
            {
                return this._ID;
            }
            set
            {
                if (this._ID != value)
                {
                    this.SendPropertyChanging();
                    this._ID = value;
                    this.SendPropertyChanged("ID");
                }
            }
        }

        [Column(Storage = "_IsImport", DbType = "Bit NOT NULL")]
        public bool IsImport
        {
            get
            {
                return this._IsImport;
            }
            set
            {
                if (this._IsImport != value)
                {
                    this.SendPropertyChanging();
                    this._IsImport = value;
                    this.SendPropertyChanged("IsImport");
                }
            }
        }

        [Column(Storage = "_G4FullName", DbType = "NVarChar(200)")]
        public string G4FullName
        {
            get
            {
                return this._G4FullName;
            }
            set
            {
                if (this._G4FullName != value)
                {
                    this.SendPropertyChanging();
                    this._G4FullName = value;
                    this.SendPropertyChanged("G4FullName");
                }
            }
        }

        /// <summary>
        /// UpdateCheck.Never keeps this XML column out of the optimistic concurrency check on
        /// updates and deletes. DataManager.ChangeUser edits the &lt;UserID&gt; element inside it
        /// and keeps it matched with UserID and XmlCRC.
        /// </summary>
        [Column(Storage = "_XMLProperties", DbType = "Xml", UpdateCheck = UpdateCheck.Never)]
        public string XMLProperties
        {
            get
            {
                return this._XMLProperties;
            }
            set
            {
                if (this._XMLProperties != value)
                {
                    this.SendPropertyChanging();
                    this._XMLProperties = value;
                    this.SendPropertyChanged("XMLProperties");
                }
            }
        }

        /// <summary>
        /// Owner id. Deserialize matches it to an extended user's Id and replaces it with that
        /// user's NewId.
        /// </summary>
        [Column(Storage = "_UserID", DbType = "UniqueIdentifier NOT NULL")]
        public Guid UserID
        {
            get
            {
                return this._UserID;
            }
            set
            {
                if (this._UserID != value)
                {
                    this.SendPropertyChanging();
                    this._UserID = value;
                    this.SendPropertyChanged("UserID");
                }
            }
        }

        /// <summary>
        /// Range filters compare only the date part, so the time of day does not decide which range
        /// a row falls in.
        /// </summary>
        [Column(Storage = "_CreateDate", DbType = "DateTime NOT NULL")]
        public DateTime CreateDate
        {
            get
            {
                return this._CreateDate;
            }
            set
            {
                if (this._CreateDate != value)
                {
                    this.SendPropertyChanging();
                    this._CreateDate = value;
                    this.SendPropertyChanged("CreateDate");
                }
            }
        }

        [Column(Storage = "_Date", DbType = "DateTime")]
        public DateTime? Date
        {
            get
            {
                return this._Date;
            }
            set
            {
                // Two nulls count as equal and a null against a value counts as different: null to
                // null raises nothing, while null to a date raises both events.
                DateTime? nullable = this._Date;
                DateTime? nullable2 = value;
                if (!((nullable.HasValue == nullable2.HasValue) && (!nullable.HasValue || (nullable.GetValueOrDefault() == nullable2.GetValueOrDefault()))))
                {
                    this.SendPropertyChanging();
                    this._Date = value;
                    this.SendPropertyChanged("Date");
                }
            }
        }

        private long? _XmlCRC;

        [Column(Storage = "_XmlCRC", DbType = "BigInt")]
        public long? XmlCRC
        {
            get
            {
                return this._XmlCRC;
            }
            set
            {
                // The nullable checksum follows the same rule: 0 and null differ because HasValue
                // differs, even though GetValueOrDefault gives 0 for both.
                long? nullable = this._XmlCRC;
                long? nullable2 = value;
                if ((nullable.GetValueOrDefault() != nullable2.GetValueOrDefault()) || (nullable.HasValue != nullable2.HasValue))
                {
                    this.SendPropertyChanging();
                    this._XmlCRC = value;
                    this.SendPropertyChanged("XmlCRC");
                }
            }
        }

        public event PropertyChangingEventHandler PropertyChanging;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Both raisers return without doing anything when no handler is attached, so an instance
        /// with no subscribers changes without events.
        /// </summary>
        protected virtual void SendPropertyChanging()
        {
            if (this.PropertyChanging != null)
            {
                this.PropertyChanging(this, emptyChangingEventArgs);
            }
        }

        protected virtual void SendPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
