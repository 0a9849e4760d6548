using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;

namespace Sector.Core
{
	/// <summary>
	/// A record stored in the table of its [SaveClass]: its [NeedSave] properties are the columns.
	/// The key column is the property named ID, else the first [NeedSave] property. A record is
	/// inserted by its first Save and updated by later ones, found by the key it was stored with.
	/// </summary>
	public partial class SaveObject : INotifyPropertyChanged
	{
		private const BindingFlags PropertyFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		private bool fStored;

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Raised after every Save.
		/// </summary>
		public event EventHandler Saved;

		/// <summary>
		/// Raised at the start of every Save.
		/// </summary>
		public event EventHandler Saving;

		/// <summary>
		/// Set on the copy an edit dialog works on.
		/// </summary>
		[XmlIgnore]
		public bool IsEditRecord { get; set; }

		/// <summary>
		/// Загрузка объекта закончена (EndLoad); false, пока объект заполняется.
		/// </summary>
		[XmlIgnore]
		public bool IsLoaded { get; set; }

		/// <summary>
		/// Отмечает начало заполнения объекта (до EndLoad).
		/// </summary>
		public virtual void BeginLoad()
		{
			IsLoaded = false;
		}

		/// <summary>
		/// Отмечает конец заполнения объекта.
		/// </summary>
		public virtual void EndLoad()
		{
			IsLoaded = true;
		}

		/// <summary>
		/// Объект-владелец (документ для товара, товар для строки графы).
		/// </summary>
		[XmlIgnore]
		public SaveObject MainObject { get; set; }

		/// <summary>
		/// The nearest owner (along MainObject) of the given type, or null.
		/// </summary>
		public T GetParentObject<T>() where T : SaveObject
		{
			for (SaveObject owner = MainObject; owner != null; owner = owner.MainObject)
			{
				if (owner is T found)
				{
					return found;
				}
			}
			return null;
		}

		/// <summary>
		/// The nearest owner (MainObject, its MainObject...) of the given type; null when none.
		/// </summary>
		public SaveObject GetParentObject(System.Type type)
		{
			for (SaveObject owner = MainObject; owner != null; owner = owner.MainObject)
			{
				if (type.IsInstanceOfType(owner))
				{
					return owner;
				}
			}
			return null;
		}

		/// <summary>
		/// The key value the record was last loaded or saved with; null for a new record.
		/// </summary>
		internal object StoredKey { get; private set; }

		/// <summary>
		/// Takes over the stored state of another record of the same table, so that Save updates
		/// that record instead of inserting a new one.
		/// </summary>
		public void TakeStoredState(SaveObject stored)
		{
			fStored = stored.fStored;
			StoredKey = stored.StoredKey;
		}

		/// <summary>
		/// Whether the record is in its table (Save updates it) or new (Save inserts it); setting it
		/// true takes the current key as the stored one.
		/// </summary>
		protected bool IsStored
		{
			get { return fStored; }
			set
			{
				fStored = value;
				StoredKey = value ? GetKeyProperty(GetType()).GetValue(this, null) : null;
			}
		}

		public void DoPropertyChanged(string propertyName)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		public virtual void Save()
		{
			Saving?.Invoke(this, EventArgs.Empty);
			Type type = GetType();
			SaveClassAttribute saveClass = GetSaveClass(type);
			PropertyInfo key = GetKeyProperty(type);
			List<PropertyInfo> columns = GetSaveProperties(type);
			using (SqlCommand command = new SqlCommand())
			{
				command.Connection = MSSQLUtils.Connection;
				if (!fStored)
				{
					if (saveClass.AutoIncKey)
					{
						columns.Remove(key);
					}
					command.CommandText = "insert into [" + saveClass.TableName + "] (" +
						string.Join(", ", columns.Select(p => "[" + p.Name + "]")) + ") values (" +
						string.Join(", ", columns.Select((p, i) => "@p" + i)) + ")";
					if (saveClass.AutoIncKey)
					{
						command.CommandText += "; select scope_identity()";
					}
				}
				else
				{
					command.CommandText = "update [" + saveClass.TableName + "] set " +
						string.Join(", ", columns.Select((p, i) => "[" + p.Name + "] = @p" + i)) +
						" where [" + key.Name + "] = @key";
					command.Parameters.AddWithValue("@key", StoredKey);
				}
				for (int i = 0; i < columns.Count; i++)
				{
					command.Parameters.AddWithValue("@p" + i, columns[i].GetValue(this, null) ?? DBNull.Value);
				}

				if (!fStored && saveClass.AutoIncKey)
				{
					key.SetValue(this, ConvertValue(command.ExecuteScalar(), key.PropertyType), null);
				}
				else
				{
					command.ExecuteNonQuery();
				}
			}
			fStored = true;
			StoredKey = key.GetValue(this, null);
			Saved?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Rereads a stored record from its table; a record never stored is left as it is.
		/// </summary>
		public virtual void Update()
		{
			if (!fStored)
			{
				return;
			}
			Type type = GetType();
			using (SqlCommand command = new SqlCommand("select * from [" + GetSaveClass(type).TableName + "] where [" + GetKeyProperty(type).Name + "] = @key", MSSQLUtils.Connection))
			{
				command.Parameters.AddWithValue("@key", StoredKey);
				using (SqlDataReader reader = command.ExecuteReader())
				{
					if (reader.Read())
					{
						Load(reader, GetSaveProperties(type));
					}
				}
			}
		}

		/// <summary>
		/// Fills the given properties from the reader's columns of the same names (a missing column
		/// is skipped, DBNull gives null or the type's default) and marks the record as stored.
		/// </summary>
		public virtual void Load(IDataRecord reader, List<PropertyInfo> properties)
		{
			Dictionary<string, int> ordinals = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
			for (int i = 0; i < reader.FieldCount; i++)
			{
				if (!ordinals.ContainsKey(reader.GetName(i)))
				{
					ordinals.Add(reader.GetName(i), i);
				}
			}
			foreach (PropertyInfo property in properties)
			{
				int ordinal;
				if (property.CanWrite && ordinals.TryGetValue(property.Name, out ordinal))
				{
					property.SetValue(this, ConvertValue(reader.GetValue(ordinal), property.PropertyType), null);
				}
			}
			fStored = true;
			StoredKey = GetKeyProperty(GetType()).GetValue(this, null);
		}

		/// <summary>
		/// Copies the [NeedSave] properties that the source has under the same names.
		/// </summary>
		public virtual void Assign(object source)
		{
			if (source == null)
			{
				return;
			}
			foreach (PropertyInfo property in GetSaveProperties(GetType()))
			{
				PropertyInfo sourceProperty = source.GetType().GetProperty(property.Name, PropertyFlags);
				if (property.CanWrite && sourceProperty != null && sourceProperty.CanRead)
				{
					property.SetValue(this, sourceProperty.GetValue(source, null), null);
				}
			}
		}

		/// <summary>
		/// A memberwise copy: it keeps the stored key and the Saved handlers, but not the
		/// property-change listeners of the original.
		/// </summary>
		public virtual SaveObject ShallowCopy()
		{
			SaveObject copy = (SaveObject)MemberwiseClone();
			copy.PropertyChanged = null;
			return copy;
		}

		/// <summary>
		/// True when the other record is of the same type and every [NeedSave] property is equal.
		/// </summary>
		public virtual bool IsEqualTo(SaveObject other)
		{
			if (other == null || other.GetType() != GetType())
			{
				return false;
			}
			foreach (PropertyInfo property in GetSaveProperties(GetType()))
			{
				if (!Equals(property.GetValue(this, null), property.GetValue(other, null)))
				{
					return false;
				}
			}
			return true;
		}

		internal static SaveClassAttribute GetSaveClass(Type type)
		{
			SaveClassAttribute saveClass = (SaveClassAttribute)Attribute.GetCustomAttribute(type, typeof(SaveClassAttribute), true);
			if (saveClass == null || string.IsNullOrEmpty(saveClass.TableName))
			{
				throw new Exception($"У класса {type.FullName} не задан атрибут SaveClass с именем таблицы");
			}
			return saveClass;
		}

		internal static List<PropertyInfo> GetSaveProperties(Type type)
		{
			return type.GetProperties(PropertyFlags)
				.Where(p => p.GetIndexParameters().Length == 0 && p.GetCustomAttributes(typeof(NeedSaveAttribute), true).Length != 0)
				.ToList();
		}

		internal static PropertyInfo GetKeyProperty(Type type)
		{
			List<PropertyInfo> properties = GetSaveProperties(type);
			PropertyInfo key = properties.FirstOrDefault(p => string.Equals(p.Name, "ID", StringComparison.OrdinalIgnoreCase)) ?? properties.FirstOrDefault();
			if (key == null)
			{
				throw new Exception($"У класса {type.FullName} нет свойств с атрибутом NeedSave");
			}
			return key;
		}

		private static object ConvertValue(object value, Type type)
		{
			Type target = Nullable.GetUnderlyingType(type) ?? type;
			if (value == null || value is DBNull)
			{
				return type.IsValueType && target == type ? Activator.CreateInstance(type) : null;
			}
			if (target.IsInstanceOfType(value))
			{
				return value;
			}
			if (target.IsEnum)
			{
				return Enum.ToObject(target, value);
			}
			if (target == typeof(Guid))
			{
				return new Guid(value.ToString());
			}
			return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
		}
	}
}
