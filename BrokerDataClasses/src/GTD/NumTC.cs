using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Номер транспортного средства графы 30. MainObject - документ.
    /// </summary>
    public class NumTC : SaveObject
    {
        public NumTC()
        {
        }

        public NumTC(SaveObject mainObject)
        {
            MainObject = mainObject;
        }

        public string Number { get; set; }

        /// <summary>
        /// Номер не заполнен.
        /// </summary>
        public bool IsEmpty()
        {
            return string.IsNullOrWhiteSpace(Number);
        }
    }
}
