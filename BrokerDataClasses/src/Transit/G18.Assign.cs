using Sector.Core;

namespace BrokerDataClasses.Transit
{
    public partial class G18
    {
        public G18()
        {
        }

        /// <summary>
        /// Графа 18 (21) документа mainObject.
        /// </summary>
        public G18(SaveObject mainObject)
        {
            MainObject = mainObject;
        }

        /// <summary>
        /// Копирует графу другого документа: способ перевозки и транспортные средства (своими
        /// копиями, принадлежащими документу этой графы).
        /// </summary>
        public override void Assign(object source)
        {
            if (!(source is G18 graph))
            {
                base.Assign(source);
                return;
            }
            DocumentXml.CopyTo(graph, this);
            foreach (TransportMeans means in List)
                means.MainObject = MainObject;
        }
    }
}
