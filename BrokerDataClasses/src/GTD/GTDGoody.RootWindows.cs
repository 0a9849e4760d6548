using System;

namespace BrokerDataClasses
{
    public partial class GTDGoody
    {
        private bool fg42GratisDelivery;

        /// <summary>
        /// Списочный товар: ID его итогового товара.
        /// </summary>
        public Guid TotalGoodyID { get; set; }

        /// <summary>
        /// Безвозмездная поставка: графа 42 товара не суммируется.
        /// </summary>
        public bool g42GratisDelivery
        {
            get { return fg42GratisDelivery; }
            set
            {
                if (fg42GratisDelivery == value)
                    return;
                fg42GratisDelivery = value;
                DoPropertyChanged("g42GratisDelivery");
            }
        }
    }
}
