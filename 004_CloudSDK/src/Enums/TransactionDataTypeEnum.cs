/*
 * Byte-backed codes 0 to 5, each set explicitly, so reordering keeps the values.
 */
namespace Cloud.SDK.Enums
{
    public enum TransactionDataTypeEnum : byte
    {
        Info = 0,

        Data = 1,

        ArrayOfInt = 2,

        KeyData = 3,

        KeyArrayOfInt = 4,

        ArrayOfKeyData = 5
    }
}
