/*
 * Maps rows of the Catalogs.CurrencyRates table for LINQ to SQL. A row links two Currencies rows
 * by their ids and holds a date, two quantities and a manual flag. Each setter compares the new
 * value with the current one, and only on a change raises PropertyChanging, writes the field and
 * raises PropertyChanged. These events let the DataContext know which rows to save.
 */
using System;
using System.ComponentModel;
using System.Data.Linq.Mapping;

namespace CurrencyLibrary.Model
{
	[Table(Name="Catalogs.CurrencyRates")]
	public class CurrencyRates : INotifyPropertyChanging, INotifyPropertyChanged
	{
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		private System.Guid _ID;
		/// <summary>
		/// CurrencyBaseID and CurrencyForeignID hold plain Guids; no association object is kept
		/// here, so the related currency is not loaded through this class.
		/// </summary>
		private System.Guid _CurrencyBaseID;
		private System.Guid _CurrencyForeignID;
		/// <summary>
		/// EventDate is NOT NULL, so DateTime's default value is what gets written if it is never
		/// set.
		/// </summary>
		private System.DateTime _EventDate;
		/// <summary>
		/// Decimal(18,4) keeps four decimal places; SQL Server rounds a value with more digits when
		/// it is stored.
		/// </summary>
		private decimal _BaseQty;
		/// <summary>
		/// ForeignQty is an int, unlike the decimal BaseQty.
		/// </summary>
		private int _ForeignQty;
		/// <summary>
		/// IsManual is a non-nullable Bit, so a new row is false until set.
		/// </summary>
		private bool _IsManual;
		[Column(Storage="_ID", DbType="UniqueIdentifier NOT NULL", IsPrimaryKey=true)]
		public System.Guid ID
		{
			get
			{
				return this._ID;
			}
			set
			{
				// Every setter follows this order: PropertyChanging fires before the field changes
				// and PropertyChanged after, and neither fires for an equal value.
				if ((this._ID != value))
				{
					this.SendPropertyChanging();
					this._ID = value;
					this.SendPropertyChanged("ID");
				}
			}
		}
		[Column(Storage="_CurrencyBaseID", DbType="UniqueIdentifier NOT NULL")]
		public System.Guid CurrencyBaseID
		{
			get
			{
				return this._CurrencyBaseID;
			}
			set
			{
				if ((this._CurrencyBaseID != value))
				{
					this.SendPropertyChanging();
					this._CurrencyBaseID = value;
					this.SendPropertyChanged("CurrencyBaseID");
				}
			}
		}
		[Column(Storage="_CurrencyForeignID", DbType="UniqueIdentifier NOT NULL")]
		public System.Guid CurrencyForeignID
		{
			get
			{
				return this._CurrencyForeignID;
			}
			set
			{
				if ((this._CurrencyForeignID != value))
				{
					this.SendPropertyChanging();
					this._CurrencyForeignID = value;
					this.SendPropertyChanged("CurrencyForeignID");
				}
			}
		}
		[Column(Storage="_EventDate", DbType="DateTime NOT NULL")]
		public System.DateTime EventDate
		{
			get
			{
				return this._EventDate;
			}
			set
			{
				if ((this._EventDate != value))
				{
					this.SendPropertyChanging();
					this._EventDate = value;
					this.SendPropertyChanged("EventDate");
				}
			}
		}
		[Column(Storage="_BaseQty", DbType="Decimal(18,4) NOT NULL")]
		public decimal BaseQty
		{
			get
			{
				return this._BaseQty;
			}
			set
			{
				if ((this._BaseQty != value))
				{
					this.SendPropertyChanging();
					this._BaseQty = value;
					this.SendPropertyChanged("BaseQty");
				}
			}
		}
		[Column(Storage="_ForeignQty", DbType="Int NOT NULL")]
		public int ForeignQty
		{
			get
			{
				return this._ForeignQty;
			}
			set
			{
				if ((this._ForeignQty != value))
				{
					this.SendPropertyChanging();
					this._ForeignQty = value;
					this.SendPropertyChanged("ForeignQty");
				}
			}
		}
		[Column(Storage="_IsManual", DbType="Bit NOT NULL")]
		public bool IsManual
		{
			get
			{
				return this._IsManual;
			}
			set
			{
				if ((this._IsManual != value))
				{
					this.SendPropertyChanging();
					this._IsManual = value;
					this.SendPropertyChanged("IsManual");
				}
			}
		}
		public event PropertyChangingEventHandler PropertyChanging;
		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// The changing event carries the shared empty name, not the property's name.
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
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
