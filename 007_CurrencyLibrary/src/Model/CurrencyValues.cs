/*
 * Maps rows of the Catalogs.CurrencyValues table, one name in one language, for LINQ to SQL.
 * Scalar properties raise PropertyChanging and PropertyChanged only when their value changes. The
 * Languages association stores the related row in an EntityRef and also updates the collection on
 * the Languages side. Assigning it also copies the language's ID into _LanguageID. That keeps the
 * object link and the foreign key in line for the DataContext.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace CurrencyLibrary.Model
{
	[Table(Name="Catalogs.CurrencyValues")]
	public class CurrencyValues : INotifyPropertyChanging, INotifyPropertyChanged
	{
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		private System.Guid _ID;
		/// <summary>
		/// OwnerID is nullable and has no association here; only LanguageID is linked to another
		/// entity.
		/// </summary>
		private System.Nullable<System.Guid> _OwnerID;
		private System.Guid _LanguageID;
		private string _Name;
		/// <summary>
		/// The EntityRef holds the related Languages row, which is loaded or assigned through the
		/// Languages property.
		/// </summary>
		private EntityRef<Languages> _Languages;
		[Column(Storage="_ID", DbType="UniqueIdentifier NOT NULL", IsPrimaryKey=true)]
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
					this.SendPropertyChanging();
					this._ID = value;
					this.SendPropertyChanged("ID");
				}
			}
		}
		[Column(Storage="_OwnerID", DbType="UniqueIdentifier")]
		public System.Nullable<System.Guid> OwnerID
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
		/// <summary>
		/// Setting LanguageID directly does not change the Languages reference.
		/// </summary>
		[Column(Storage="_LanguageID", DbType="UniqueIdentifier NOT NULL")]
		public System.Guid LanguageID
		{
			get
			{
				return this._LanguageID;
			}
			set
			{
				if ((this._LanguageID != value))
				{
					this.SendPropertyChanging();
					this._LanguageID = value;
					this.SendPropertyChanged("LanguageID");
				}
			}
		}
		[Column(Storage="_Name", DbType="NVarChar(128)")]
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
		/// <summary>
		/// The language of this name; setting it moves the row between the languages' sets and
		/// keeps LanguageID in step.
		/// </summary>
		[Association(Name="Languages_CurrencyValues", Storage="_Languages", ThisKey="LanguageID", OtherKey="ID", IsForeignKey=true)]
		public Languages Languages
		{
			get
			{
				return this._Languages.Entity;
			}
			set
			{
				Languages previousValue = this._Languages.Entity;
				// The reference is also rewritten when nothing has been loaded or assigned yet,
				// even if the new value equals the current Entity.
				if (((previousValue != value) || (this._Languages.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						// The reference is cleared before the row leaves the old language's
						// CurrencyValues, and that order is kept.
						this._Languages.Entity = null;
						previousValue.CurrencyValues.Remove(this);
					}
					this._Languages.Entity = value;
					// Assigning null detaches the row but leaves _LanguageID at the old language's
					// id.
					if ((value != null))
					{
						value.CurrencyValues.Add(this);
						// The field is written directly, so no PropertyChanged("LanguageID") is
						// raised; only "Languages" is reported.
						this._LanguageID = value.ID;
					}
					this.SendPropertyChanged("Languages");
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
