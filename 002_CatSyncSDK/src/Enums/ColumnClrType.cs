/*
 * Numbers the CLR types a synced column can hold, 0 through 17, and gives each one a Std_ alias
 * with the same value. Because values repeat, formatting a value as text may yield either name.
 */
namespace Cat.Sync.SDK.Enums
{
	public enum ColumnClrType : int
	{
		Boolean = 0,
		Byte = 1,
		Int16 = 2,
		Int32 = 3,
		Int64 = 4,
		SByte = 5,
		TimeSpan = 6,
		UInt16 = 7,
		UInt32 = 8,
		UInt64 = 9,
		Char = 10,
		DateTime = 11,
		Guid = 12,
		String = 13,
		Decimal = 14,
		Double = 15,
		Single = 16,
		ByteArray = 17,
		// Std_ names used by Cat.Sync.SQLite.SDK's SqlGenerator
		Std_Boolean = Boolean,
		Std_Byte = Byte,
		Std_Int16 = Int16,
		Std_Int32 = Int32,
		Std_Int64 = Int64,
		Std_SByte = SByte,
		Std_TimeSpan = TimeSpan,
		Std_UInt16 = UInt16,
		Std_UInt32 = UInt32,
		Std_UInt64 = UInt64,
		Std_Char = Char,
		Std_DateTime = DateTime,
		Std_Guid = Guid,
		Std_String = String,
		Std_Decimal = Decimal,
		Std_Double = Double,
		Std_Single = Single,
		Std_Bytes = ByteArray
	}
}
