namespace Cat.Sync.SDK.Enums
{
	/// <summary>
	/// Explicit numbers are sent over the wire, so existing values must not change.
	/// </summary>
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
		ByteArray = 17
	}
}
