/*
 * Converts column values to and from culture-independent strings for the XML exchange file, and
 * maps type names to SQL parameter types. Export calls ConvertToString on each cell and records
 * the column's type name. Import passes that text and name back to ConvertToObject and GetDBType.
 * The static format objects fix "." as the decimal separator and dd.MM.yyyy as the date pattern,
 * so a file read under a different locale parses the same way it was written.
 */
using System;
using System.Linq;
using System.Globalization;
using System.Data;

namespace MergeDB
{
	public class Converter
	{
		/// <summary>
		/// Marker text that ConvertToString writes for null or DBNull and ConvertToObject maps back
		/// to DBNull.
		/// </summary>
		public const string NullValue = "{49524FA1-4587-4558-88A4-9552F5C7CD43}";
		static Converter()
		{
			
			NumberFormat = new NumberFormatInfo();
			NumberFormat.CurrencyDecimalSeparator = ".";
			NumberFormat.NumberDecimalSeparator = ".";
			NumberFormat.PercentDecimalSeparator = ".";
			DateTimeFormat = new DateTimeFormatInfo();
			DateTimeFormat.DateSeparator = ".";
			DateTimeFormat.TimeSeparator = ":";

			DateTimeFormat.ShortDatePattern = "dd.MM.yyyy";
			
		}

		public static NumberFormatInfo NumberFormat
		{
			get;
			private set;
		}


		public static DateTimeFormatInfo DateTimeFormat
		{
			get;
			private set;
		}

		public static string ConvertToString(object obj)
		{
			if (obj == null || obj == DBNull.Value)
			{
				return NullValue;
			}

			Type objType = obj.GetType();
			
			if (objType == typeof(DateTime))
			{
				// Only day, month and year are written; the time of day is not kept in the text.
				return ((DateTime)obj).ToString("dd.MM.yyyy", DateTimeFormat);
			}
			else if (objType == typeof(System.Single))
			{
				// Uses the dot separator whatever the current culture is, e.g. 2.5 is written as
				// "2.5" and never "2,5".
				return ((System.Single)obj).ToString(NumberFormat);
			}
			else if (objType == typeof(System.Double))
			{
				return ((System.Double)obj).ToString(NumberFormat);
			}
			else if (objType == typeof(System.Decimal))
			{
				return ((System.Decimal)obj).ToString(NumberFormat);
			}
			else
			{
				// Integers, booleans, Guids and strings use their own ToString, and
				// ConvertToObject parses that text back.
				return obj.ToString();	
			}
			
			
		} 



		/// <summary>
		/// Reverses ConvertToString. dataTypeName is a full type name such as "System.Int32",
		/// resolved with Type.GetType. Null or the marker gives DBNull, and an unresolvable or
		/// unlisted type throws.
		/// </summary>
		public static Object ConvertToObject(string strValue, string dataTypeName)
		{
			if (strValue == null || strValue == NullValue)
			{
				return DBNull.Value;
			}

			Type dataType = System.Type.GetType(dataTypeName);

			if (dataType == null)
			{
				throw new Exception("ConvertToObject: невозможно найти тип данных \"" + dataTypeName + "\"");
			}

			if (dataType == typeof(DateTime))
			{
				return Convert.ToDateTime(strValue, DateTimeFormat);
			}
			else if (dataType == typeof(System.Single) || dataType == typeof(System.Double))
			{
				// Single and Double both come back as a boxed double.
				return Convert.ToDouble(strValue, NumberFormat);
			}
			else if (dataType == typeof(decimal))
			{
				return Convert.ToDecimal(strValue, NumberFormat);
			}
			else if (dataType == typeof(int))
			{
				// Integer types are parsed without a format provider, which is enough for plain
				// digit strings.
				return Convert.ToInt32(strValue);
			}
			else if (dataType == typeof(uint))
			{
				return Convert.ToUInt32(strValue);
			}
			else if (dataType == typeof(long))
			{
				return Convert.ToInt64(strValue);
			}
			else if (dataType == typeof(ulong))
			{
				return Convert.ToUInt64(strValue);
			}
			else if (dataType == typeof(byte))
			{
				return Convert.ToByte(strValue);
			}
			else if (dataType == typeof(bool))
			{
				return Convert.ToBoolean(strValue);
			}
			else if (dataType == typeof(Guid))
			{
				return Guid.Parse(strValue);
			}
			else if (dataType == typeof(string))
			{
				return strValue;
			}

			throw new Exception("ConvertToObject: Неопределен тип данных \"" + dataTypeName + "\"");
		}



		/// <summary>
		/// Picks the SqlDbType for an import parameter from the type name stored in the file. Byte
		/// and enum types are sent as Int, byte[] as Timestamp, and any type not listed throws.
		/// </summary>
		public static SqlDbType GetDBType(string typeName)
		{
			Type objType = Type.GetType(typeName);

			if (objType == null)
			{
				throw new Exception("GetDBType: невозможно запросить тип " + typeName);
			}

			if (objType == typeof(System.Int32))
			{
				return SqlDbType.Int;
			}
			else if (objType == typeof(System.Int64))
			{
				return SqlDbType.BigInt;
			}
			else if (objType == typeof(string))
			{
				return SqlDbType.NVarChar;
			}
			else if (objType == typeof(DateTime))
			{
				return SqlDbType.DateTime;
			}
			else if (objType == typeof(double))
			{
				return SqlDbType.Float;
			}
			else if (objType == typeof(decimal))
			{
				return SqlDbType.Decimal;
			}
			else if (objType == typeof(byte))
			{
				return SqlDbType.Int;
			}
			else if (objType.IsEnum)
			{
				return SqlDbType.Int;
			}
			else if (objType == typeof(long))
			{
				return SqlDbType.BigInt;
			}
			else if (objType == typeof(byte[]))
			{
				return SqlDbType.Timestamp;
			}
			else if (objType == typeof(Guid))
			{
				return SqlDbType.UniqueIdentifier;
			}
			else if (objType == typeof(bool))
			{
				return SqlDbType.Bit;
			}

			throw new Exception("GetDBType: Невозможно определить тип " + objType.FullName);
		} 
	}
}
