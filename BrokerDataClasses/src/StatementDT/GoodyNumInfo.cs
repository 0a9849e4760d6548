using Sector.Core;

namespace BrokerDataClasses.StatementDT
{
    /// <summary>
    /// Номер товара, к которому относится документ заявления.
    /// </summary>
    public class GoodyNumInfo : SaveObject
    {
        public GoodyNumInfo()
        {
        }

        public GoodyNumInfo(SaveObject mainObject)
        {
            MainObject = mainObject;
        }

        public int Num { get; set; }
    }
}
