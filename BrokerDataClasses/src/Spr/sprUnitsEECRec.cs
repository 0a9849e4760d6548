using Sector.Core;

namespace BrokerDataClasses.Spr
{
    [SaveClass(AutoIncKey = true, TableName = "UnitsEEC")]
    public partial class sprUnitsEECRec : sprClassifierRec
    {
    }
}
