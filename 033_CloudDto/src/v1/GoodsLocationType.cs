/*
 * Describes where goods are held: customs office and country codes, an owner BIN, a location type
 * and name, an address, and a warehouse name with a registry flag. Three nested parts hold a zone
 * number, a warehouse document and transport details. TransporIdentifier is an array, so one
 * location can list several identifiers.
 */
using System;

namespace Cloud.Dto.v1
{
    public class GoodsLocationType
    {
        public string InformationTypeCode { get; set; }
        public string InformationTypeName { get; set; }
        public string CustomsOffice { get; set; }
        public string CustomsCountryCode { get; set; }
        public string OwnerBIN { get; set; }
        public string CustomsPost { get; set; }
        public string Type { get; set; }
        public string LocationName { get; set; }
        public GoodsLocationPlaceType GoodsLocationPlace { get; set; }
        public WarehousePlaceType GoodsLocationWarehouse { get; set; }
        public GoodsLocationTransportType Transport { get; set; }
        public AddressType Address { get; set; }
        public string SVHName { get; set; }
        public bool IsRegistrySVH { get; set; }
    }

    public class GoodsLocationTransportType
    {
        public bool TransportKindIndicator { get; set; }
        public string TransporKind { get; set; }
        public string[] TransporIdentifier { get; set; }
    }

    public class GoodsLocationPlaceType
    {
        public string NumberCustomsZone { get; set; }
    }

    public class WarehousePlaceType
    {
        public string PrDocumentName { get; set; }
        public string PrDocumentNumber { get; set; }
        /// <summary>
        /// This document date is nullable, while the other document records in this set use a plain
        /// DateTime.
        /// </summary>
        public DateTime? PrDocumentDate { get; set; }
        public string DocumentModeCode { get; set; }
    }
}
