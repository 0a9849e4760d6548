using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Расчёт процентов по товару.
    /// </summary>
    public class CalcProcentGTD : SaveObject
    {
    }
}
