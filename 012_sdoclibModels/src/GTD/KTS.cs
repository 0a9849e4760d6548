/*
 * Maps a dbo.KTS row for LINQ to SQL with only its key and owner columns. The class has no
 * association, so OwnerID is a plain column that can be set at any time. Both setters raise
 * PropertyChanging before the write and PropertyChanged after it, and only when the value differs.
 */
using System;
using System.ComponentModel;
using System.Data.Linq.Mapping;

namespace sdoc_lib.Models.GTD
{
    /// <summary>
    /// Row of dbo.KTS, the customs-value correction of a declaration; GTD links it by
    /// KTS.OwnerID. Only the key columns are mapped: the other columns are not known here.
    /// </summary>
    [Table(Name = "dbo.KTS")]
    public class KTS : INotifyPropertyChanging, INotifyPropertyChanged
    {
        /// <summary>
        /// One shared args instance with an empty name, reused for every changing notification.
        /// </summary>
        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

        private Guid _ID;

        private Guid _OwnerID;

        [Column(Storage = "_ID", DbType = "UniqueIdentifier NOT NULL", IsPrimaryKey = true)]
        public Guid ID
        {
            get { return this._ID; }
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

        [Column(Storage = "_OwnerID", DbType = "UniqueIdentifier NOT NULL")]
        public Guid OwnerID
        {
            get { return this._OwnerID; }
            set
            {
                // Unlike DTS, no parent reference blocks changing the owner key.
                if (this._OwnerID != value)
                {
                    this.SendPropertyChanging();
                    this._OwnerID = value;
                    this.SendPropertyChanged("OwnerID");
                }
            }
        }

        public event PropertyChangingEventHandler PropertyChanging;

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void SendPropertyChanging()
        {
            this.PropertyChanging?.Invoke(this, emptyChangingEventArgs);
        }

        protected virtual void SendPropertyChanged(String propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
