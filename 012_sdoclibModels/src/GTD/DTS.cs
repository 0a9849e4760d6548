/*
 * Maps a dbo.DTS row for LINQ to SQL and ties it to its parent GTD through OwnerID. Each setter
 * raises PropertyChanging and PropertyChanged for change tracking, and only when the value
 * actually differs. The GTD association keeps both sides in step: assigning a parent moves this
 * row between the parents' DTS sets and copies the parent's ID into OwnerID. Once a parent is
 * loaded or assigned, OwnerID can no longer be changed directly.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace sdoc_lib.Models.GTD
{
    /// <summary>
    /// Row of dbo.DTS, a customs-value declaration of a GTD (OwnerID = GTD.ID), in the
    /// GTD.DTS set. Only the key columns are mapped: the other columns are not known here.
    /// </summary>
    [Table(Name = "dbo.DTS")]
    public class DTS : INotifyPropertyChanging, INotifyPropertyChanged
    {
        /// <summary>
        /// One shared instance with an empty property name, reused for every changing notification.
        /// </summary>
        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

        private Guid _ID;

        private Guid _OwnerID;

        /// <summary>
        /// Holds the parent GTD. HasLoadedOrAssignedValue tells whether it was loaded or assigned.
        /// </summary>
        private EntityRef<GTD> _GTD;

        public DTS()
        {
            this._GTD = default(EntityRef<GTD>);
        }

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
                if (this._OwnerID != value)
                {
                    if (this._GTD.HasLoadedOrAssignedValue)
                    {
                        // With a parent present, the key must be changed through the GTD property
                        // instead.
                        throw new ForeignKeyReferenceAlreadyHasValueException();
                    }
                    this.SendPropertyChanging();
                    this._OwnerID = value;
                    this.SendPropertyChanged("OwnerID");
                }
            }
        }

        [Association(Name = "GTD_DTS", Storage = "_GTD", ThisKey = "OwnerID", OtherKey = "ID", IsForeignKey = true)]
        public GTD GTD
        {
            get { return this._GTD.Entity; }
            set
            {
                GTD previousValue = this._GTD.Entity;
                // Also true when nothing is loaded yet, so the first assignment runs even for an
                // unchanged null value.
                if (previousValue != value || this._GTD.HasLoadedOrAssignedValue == false)
                {
                    this.SendPropertyChanging();
                    if (previousValue != null)
                    {
                        this._GTD.Entity = null;
                        // The old parent's DTS set no longer lists this row.
                        previousValue.DTS.Remove(this);
                    }
                    this._GTD.Entity = value;
                    if (value != null)
                    {
                        value.DTS.Add(this);
                        // Writes the field directly, skipping the OwnerID setter's guard and its
                        // notifications.
                        this._OwnerID = value.ID;
                    }
                    else
                    {
                        // Removing the parent leaves the empty Guid as OwnerID.
                        this._OwnerID = default(Guid);
                    }
                    this.SendPropertyChanged("GTD");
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
