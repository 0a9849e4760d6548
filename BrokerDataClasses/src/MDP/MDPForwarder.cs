using Sector.Core;

namespace BrokerDataClasses.MDP
{
    /// <summary>
    /// Экспедитор: наименование и адрес.
    /// </summary>
    public class MDPForwarder : SaveObject
    {
        public string Name { get; set; }

        public Address Address { get; set; } = new Address();
    }
}
