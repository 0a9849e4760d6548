using Sector.Core;

namespace BrokerDataClasses.TDTransport
{
    /// <summary>
    /// Графа 4: перевозчик (участник, как декларант) и его представитель.
    /// </summary>
    public class Carrier : Declarant
    {
        public Carrier()
        {
        }

        public Carrier(SaveObject mainObject)
        {
            MainObject = mainObject;
        }

        public Representative Representative { get; set; } = new Representative();

        /// <summary>Текст графы: наименование перевозчика.</summary>
        public string StringValue
        {
            get { return OrganizationName; }
            set { }
        }
    }
}
