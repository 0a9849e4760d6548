using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Запись графы B (исчисление платежей): получатель платежа, задаваемый по БИН или ИИН.
    /// </summary>
    public class GBItem : SaveObject
    {
        public GBItem(SaveObject mainObject)
        {
            MainObject = mainObject;
        }

        public bool IsBIN { get; set; } = true;

        public bool IsIIN { get; set; }

        public ITN ITN { get; set; } = new ITN();
    }
}
