using Sector.Core;

namespace BrokerDataClasses.Spr
{
    [SaveClass(AutoIncKey = true, TableName = "UnitsEEC")]
    public class sprUnitsEECRec : sprClassifierRec
    {
    }
}
