using Sector.Core;

namespace BrokerDataClasses.Spr
{
    [SaveClass(AutoIncKey = true, TableName = "Preferency")]
    public partial class sprPreferencyRec : sprClassifierRec
    {
    }
}
