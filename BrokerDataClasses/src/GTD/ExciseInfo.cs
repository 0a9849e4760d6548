using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Акцизные марки товара: серия, первый и последний номер и количество. MainObject - товар.
    /// </summary>
    public class ExciseInfo : SaveObject
    {
        public ExciseInfo()
        {
        }

        public ExciseInfo(SaveObject mainObject)
        {
            MainObject = mainObject;
        }

        public string ExciseSerieses { get; set; }

        public string ExciseFirstNumber { get; set; }

        public string ExciseLastNumber { get; set; }

        public decimal ExciseQuantity { get; set; }
    }
}
