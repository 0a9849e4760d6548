/*
 * These values are stored as integers in the StatPay DataType and State columns.
 */
namespace Stat.Client
{
    public enum StatDataTypeEnum
    {
        None = 0,
        DT = 1,
        TD = 2
    }

    enum StatState
    {
        Added = 0,
        SendOK = 1,
        Failed = 1000
    }
}
