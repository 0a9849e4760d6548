/*
 * Holds one goods item of a shipment: code, description, net and gross weight, number of places,
 * invoiced cost and its currency. Each setter except Currency stores the value and raises
 * DoPropertyChanged with the property's own name.
 */
using System;
using Sector.Core;

namespace BrokerDataClasses.MDP
{
    /// <summary>
    /// Товар товарной партии книжки МДП.
    /// </summary>
    public partial class MDPGoods : SaveObject
    {
        private string fTNVEDCode;
        private string fDescription;
        private decimal fNetWeight;
        private decimal fGrossWeight;
        private decimal fPlacesQuantity;
        private decimal fInvoicedCost;

        /// <summary>
        /// Gives the class a parameterless constructor, which Activator.CreateInstance in
        /// ReadElDocNode needs for list items. MainObject is assigned afterwards by the reader or
        /// by LinkShipments.
        /// </summary>
        public MDPGoods()
        {
        }

        /// <summary>
        /// ImportVED creates each goods item with the document as owner and fills it right after.
        /// </summary>
        public MDPGoods(SaveObject mainObject)
        {
            MainObject = mainObject;
        }

        public string TNVEDCode
        {
            get { return fTNVEDCode; }
            set { fTNVEDCode = value; DoPropertyChanged(nameof(TNVEDCode)); }
        }

        public string Description
        {
            get { return fDescription; }
            set { fDescription = value; DoPropertyChanged(nameof(Description)); }
        }

        public decimal NetWeight
        {
            get { return fNetWeight; }
            set { fNetWeight = value; DoPropertyChanged(nameof(NetWeight)); }
        }

        public decimal GrossWeight
        {
            get { return fGrossWeight; }
            set { fGrossWeight = value; DoPropertyChanged(nameof(GrossWeight)); }
        }

        /// <summary>
        /// Количество грузовых мест товара.
        /// </summary>
        public decimal PlacesQuantity
        {
            get { return fPlacesQuantity; }
            set { fPlacesQuantity = value; DoPropertyChanged(nameof(PlacesQuantity)); }
        }

        /// <summary>
        /// Фактурная стоимость в валюте Currency.
        /// </summary>
        public decimal InvoicedCost
        {
            get { return fInvoicedCost; }
            set { fInvoicedCost = value; DoPropertyChanged(nameof(InvoicedCost)); }
        }

        public CodeInfo Currency { get; set; } = new CodeInfo();
    }
}
