/*
 * Maps rows of the Catalogs.Currencies table for LINQ to SQL. Each property writes a private field
 * named in its Column attribute. A setter raises PropertyChanging before the write and
 * PropertyChanged after it, but only when the value differs. These two events are how the
 * DataContext notices changes to save.
 */
using System;
using System.ComponentModel;
using System.Data.Linq.Mapping;

namespace CurrencyLibrary.Model
{
	[Table(Name="Catalogs.Currencies")]
	public class Currencies : INotifyPropertyChanging, INotifyPropertyChanged
	{
		/// <summary>
		/// One shared instance with an empty name serves every PropertyChanging, so no property
		/// name is reported before a change.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		private System.Guid _ID;
		private string _Code;
		private string _Alpha3;
		private System.Nullable<int> _OrderView;
		private System.Nullable<bool> _IsEnabled;
		private System.Nullable<bool> _IsDeleted;
		/// <summary>
		/// ID is the key LINQ to SQL uses to identify the row when it updates or deletes it.
		/// </summary>
		[Column(Storage="_ID", DbType="UniqueIdentifier NOT NULL", IsPrimaryKey=true)]
		public System.Guid ID
		{
			get
			{
				return this._ID;
			}
			set
			{
				// Assigning an equal value raises no events and does not mark the row as changed.
				if ((this._ID != value))
				{
					this.SendPropertyChanging();
					this._ID = value;
					this.SendPropertyChanged("ID");
				}
			}
		}
		/// <summary>
		/// NChar(3) is fixed length: SQL Server pads a shorter code with spaces, so a value read
		/// back can differ from the value written.
		/// </summary>
		[Column(Storage="_Code", DbType="NChar(3)")]
		public string Code
		{
			get
			{
				return this._Code;
			}
			set
			{
				if ((this._Code != value))
				{
					this.SendPropertyChanging();
					this._Code = value;
					this.SendPropertyChanged("Code");
				}
			}
		}
		[Column(Storage="_Alpha3", DbType="NChar(3)")]
		public string Alpha3
		{
			get
			{
				return this._Alpha3;
			}
			set
			{
				if ((this._Alpha3 != value))
				{
					this.SendPropertyChanging();
					this._Alpha3 = value;
					this.SendPropertyChanged("Alpha3");
				}
			}
		}
		/// <summary>
		/// OrderView, IsEnabled and IsDeleted are nullable to match nullable columns, so null is a
		/// valid stored state.
		/// </summary>
		[Column(Storage="_OrderView", DbType="Int")]
		public System.Nullable<int> OrderView
		{
			get
			{
				return this._OrderView;
			}
			set
			{
				if ((this._OrderView != value))
				{
					this.SendPropertyChanging();
					this._OrderView = value;
					this.SendPropertyChanged("OrderView");
				}
			}
		}
		[Column(Storage="_IsEnabled", DbType="Bit")]
		public System.Nullable<bool> IsEnabled
		{
			get
			{
				return this._IsEnabled;
			}
			set
			{
				if ((this._IsEnabled != value))
				{
					this.SendPropertyChanging();
					this._IsEnabled = value;
					this.SendPropertyChanged("IsEnabled");
				}
			}
		}
		[Column(Storage="_IsDeleted", DbType="Bit")]
		public System.Nullable<bool> IsDeleted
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
		public event PropertyChangingEventHandler PropertyChanging;
		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// Both raisers do nothing when no handler is attached.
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
