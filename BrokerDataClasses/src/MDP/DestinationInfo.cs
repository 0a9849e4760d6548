using Sector.Core;

namespace BrokerDataClasses.MDP
{
    /// <summary>
    /// Место назначения товарной партии: таможенный пост доставки, таможня назначения, место и адрес.
    /// </summary>
    public class DestinationInfo : SaveObject
    {
        public string DeliveryCustomsPostCode { get; set; }

        public string DestinationCustomsCode { get; set; }

        public string DestinationPlaceName { get; set; }

        public Address Address { get; set; } = new Address();

        /// <summary>Выбор таможни из справочника: код поста и таможни назначения, наименование.</summary>
        public override void Assign(object source)
        {
            if (source is Spr.sprCustomsRec rec)
            {
                DeliveryCustomsPostCode = rec.CustomsCode;
                DestinationCustomsCode = rec.CustomsCode;
                DestinationPlaceName = rec.Name;
                DoPropertyChanged(nameof(DeliveryCustomsPostCode));
                DoPropertyChanged(nameof(DestinationCustomsCode));
                DoPropertyChanged(nameof(DestinationPlaceName));
            }
            else
            {
                base.Assign(source);
            }
        }
    }
}
