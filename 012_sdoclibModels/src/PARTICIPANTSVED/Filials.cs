/*
 * Maps rows of the dbo.Filials table to objects for LINQ to SQL, with each row linked to a parent
 * ParticipantsVED through the pair OrgID and Lang. Every column property stores its value in a
 * backing field. A setter acts only when the new value differs: it raises PropertyChanging, writes
 * the field, then raises PropertyChanged, so change tracking sees the edit. The ParticipantsVED
 * property keeps the link consistent on both sides: it moves this object between the parents'
 * Filials collections and copies the parent's keys into OrgID and Lang. Once that link is loaded
 * or assigned, setting OrgID or Lang directly throws.
 */
#pragma warning disable 1591

namespace sdoc_lib.Models.PARTICIPANTSVED
{
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	using System.Data;
	using System.Collections.Generic;
	using System.Linq.Expressions;
	using System.ComponentModel;
	using System;
	using Newtonsoft.Json;

	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.Filials")]
	public class Filials : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		/// <summary>
		/// One shared instance with an empty property name, passed by SendPropertyChanging for
		/// every property, so PropertyChanging handlers cannot tell which property is about to
		/// change.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _ID;
		
		private int _OrgID;
		
		private string _Name;
		
		private string _KPP;
		
		private string _PostalCode;
		
		private string _CountryCode;
		
		private string _CountryName;
		
		private string _Region;
		
		private string _City;
		
		private string _StreetHouse;
		
		private int _Lang;
		
		private string _BIN;
		
		private string _RNN;
		
		private string _OKPO;
		
		private string _KATO;
		
		private string _Kategory;
		
		private System.Nullable<int> _NameLang;
		
		private string _RuOGRN;
		
		private string _RuINN;
		
		private string _RuKPP;
		
		/// <summary>
		/// Holds the parent row; the default struct counts as neither loaded nor assigned until the
		/// reference is set or fetched, which is what the key setters test.
		/// </summary>
		private EntityRef<ParticipantsVED> _ParticipantsVED;
		
		public Filials()
		{
			this._ParticipantsVED = default(EntityRef<ParticipantsVED>);
		}
		
		/// <summary>
		/// The database generates ID as an identity value, and AutoSync.OnInsert reads it back
		/// after insert; together with Lang it forms the composite primary key.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ID", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public int ID
		{
			get
			{
				return this._ID;
			}
			set
			{
				// The equality check makes assigning the current value a no-op, so no events fire
				// and the row is not marked changed.
				if ((this._ID != value))
				{
					this.SendPropertyChanging();
					this._ID = value;
					this.SendPropertyChanged("ID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OrgID", DbType="Int NOT NULL")]
		public int OrgID
		{
			get
			{
				return this._OrgID;
			}
			set
			{
				if ((this._OrgID != value))
				{
					// With a parent already loaded or assigned, changing the raw key would
					// disagree with that reference, so the setter throws
					// ForeignKeyReferenceAlreadyHasValueException; to move the row, assign
					// ParticipantsVED instead.
					if (this._ParticipantsVED.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._OrgID = value;
					this.SendPropertyChanged("OrgID");
				}
			}
		}
		
		/// <summary>
		/// CanBeNull=false and NOT NULL mark Name as required; the column holds at most 300
		/// characters.
		/// </summary>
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
					this.SendPropertyChanging();
					this._Name = value;
					this.SendPropertyChanged("Name");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_KPP", DbType="NVarChar(20)")]
		public string KPP
		{
			get
			{
				return this._KPP;
			}
			set
			{
				if ((this._KPP != value))
				{
					this.SendPropertyChanging();
					this._KPP = value;
					this.SendPropertyChanged("KPP");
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
					this.SendPropertyChanging();
					this._PostalCode = value;
					this.SendPropertyChanged("PostalCode");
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
					this.SendPropertyChanging();
					this._CountryCode = value;
					this.SendPropertyChanged("CountryCode");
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
					this.SendPropertyChanging();
					this._CountryName = value;
					this.SendPropertyChanged("CountryName");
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
					this.SendPropertyChanging();
					this._Region = value;
					this.SendPropertyChanged("Region");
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
					this.SendPropertyChanging();
					this._City = value;
					this.SendPropertyChanged("City");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_StreetHouse", DbType="NVarChar(50)")]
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
					this.SendPropertyChanging();
					this._StreetHouse = value;
					this.SendPropertyChanged("StreetHouse");
				}
			}
		}
		
		/// <summary>
		/// Lang is part of both the primary key and the foreign key, so it gets the same guard as
		/// OrgID against diverging from an assigned parent.
		/// </summary>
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
					if (this._ParticipantsVED.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._Lang = value;
					this.SendPropertyChanged("Lang");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_BIN", DbType="NVarChar(50)")]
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
					this.SendPropertyChanging();
					this._BIN = value;
					this.SendPropertyChanged("BIN");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RNN", DbType="NVarChar(50)")]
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
					this.SendPropertyChanging();
					this._RNN = value;
					this.SendPropertyChanged("RNN");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OKPO", DbType="NVarChar(50)")]
		public string OKPO
		{
			get
			{
				return this._OKPO;
			}
			set
			{
				if ((this._OKPO != value))
				{
					this.SendPropertyChanging();
					this._OKPO = value;
					this.SendPropertyChanged("OKPO");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_KATO", DbType="NVarChar(50)")]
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
					this.SendPropertyChanging();
					this._KATO = value;
					this.SendPropertyChanged("KATO");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Kategory", DbType="NVarChar(50)")]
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
					this.SendPropertyChanging();
					this._Kategory = value;
					this.SendPropertyChanged("Kategory");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_NameLang", DbType="Int")]
		public System.Nullable<int> NameLang
		{
			get
			{
				return this._NameLang;
			}
			set
			{
				// Lifted != on int? also compares HasValue, so switching between null and 0 counts
				// as a change and raises events.
				if ((this._NameLang != value))
				{
					this.SendPropertyChanging();
					this._NameLang = value;
					this.SendPropertyChanged("NameLang");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RuOGRN", DbType="NVarChar(20)")]
		public string RuOGRN
		{
			get
			{
				return this._RuOGRN;
			}
			set
			{
				if ((this._RuOGRN != value))
				{
					this.SendPropertyChanging();
					this._RuOGRN = value;
					this.SendPropertyChanged("RuOGRN");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RuINN", DbType="NVarChar(20)")]
		public string RuINN
		{
			get
			{
				return this._RuINN;
			}
			set
			{
				if ((this._RuINN != value))
				{
					this.SendPropertyChanging();
					this._RuINN = value;
					this.SendPropertyChanged("RuINN");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RuKPP", DbType="NVarChar(20)")]
		public string RuKPP
		{
			get
			{
				return this._RuKPP;
			}
			set
			{
				if ((this._RuKPP != value))
				{
					this.SendPropertyChanging();
					this._RuKPP = value;
					this.SendPropertyChanged("RuKPP");
				}
			}
		}
		
		/// <summary>
		/// ThisKey OrgID,Lang pairs with the parent's ID,Lang. JsonIgnore stops JSON serialization
		/// from following this back-reference into the parent, whose Filials collection would lead
		/// back here.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="ParticipantsVED_Filials", Storage="_ParticipantsVED", ThisKey="OrgID,Lang", OtherKey="ID,Lang", IsForeignKey=true)]
        [JsonIgnore]
        public ParticipantsVED ParticipantsVED
		{
			get
			{
				return this._ParticipantsVED.Entity;
			}
			set
			{
				ParticipantsVED previousValue = this._ParticipantsVED.Entity;
				// The second condition lets the body run even when the value matches but nothing
				// was loaded yet, so assigning null to an unloaded reference still resets both
				// keys.
				if (((previousValue != value) 
							|| (this._ParticipantsVED.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						// Detaching from the old parent's Filials first keeps this object from
						// being listed under two parents at once.
						this._ParticipantsVED.Entity = null;
						previousValue.Filials.Remove(this);
					}
					this._ParticipantsVED.Entity = value;
					if ((value != null))
					{
						value.Filials.Add(this);
						// The keys are written to the fields directly, bypassing the OrgID and
						// Lang setters, which would throw now that the reference is assigned; no
						// separate change events fire for them. For example, a parent with ID 5
						// and Lang 1 yields OrgID 5 and Lang 1.
						this._OrgID = value.ID;
						this._Lang = value.Lang;
					}
					else
					{
						// Clearing the parent sets both key fields to 0, not to any value from the
						// previous parent.
						this._OrgID = default(int);
                        this._Lang = default(int);
					}
					this.SendPropertyChanged("ParticipantsVED");
				}
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		/// <summary>
		/// Called before each field write so that listeners such as a change tracker can record the
		/// state before the edit.
		/// </summary>
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		/// <summary>
		/// Each call creates new event arguments that carry the name of the property just changed.
		/// </summary>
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
