/*
 * Holds the top-level fields of a DTS record: identity and author, form and method numbers, dates,
 * box and place strings, three nested column sections and a registration number. FormDTS and
 * Method are plain ints, so no range is enforced here.
 */
using System;
using Cloud.Dto.v1;

namespace Cloud.SDK.Models.DTS.Main
{
    public class DTSBodyType
    {
        public Guid Id { get; set; }
        public DateTime CreateDate { get; set; }
        public string Name { get; set; }
        public string Comment { get; set; }
        public Guid UserId { get; set; }

        /// <summary>
        /// FormDTS here and DTSType.DTSForm are separate fields, and nothing keeps them equal.
        /// </summary>
        public int FormDTS { get; set; }
        public int Method { get; set; }

        public bool CustomsCostEqualTransactionCost { get; set; }

        /// <summary>
        /// DateCalculate and CreateDate are value types, so an unset one reads as DateTime.MinValue
        /// rather than null.
        /// </summary>
        public DateTime DateCalculate { get; set; }
        public string CustomsCostMethodCode { get; set; }
        public string BorderPlaceBox17 { get; set; }
        public string BorderPlaceBox18 { get; set; }

        public DTSBuyerSellerDependenceType BuyerSellerDependence { get; set; }

        public DTSSellingLimitationType SellingLimitation { get; set; }

        public DTSAdditionalPaymentsType AdditionalPayments { get; set; }

        public RegistrationNumberType RegistrationNumber { get; set; }
        public int AdditionalSheetNumber { get; set; }
        public string GTDDocumentId { get; set; }
        public string ElectronicDocumentSign { get; set; }
        public string BaseMethodCode { get; set; }
        public bool AutoCopyDocumentG8 { get; set; }
        public string CustomsCostMethodPrint { get; set; }
        public string ReasonDescription { get; set; }
        public string DocumentModeId { get; set; }
        /// <summary>
        /// The place strings suffixed 236 and 56 share those numbers with the goods method blocks,
        /// but nothing here links them.
        /// </summary>
        public string MinusBorderPlace236 { get; set; }
        public string MinusArrivalPlace236 { get; set; }
        public string PlusBorderPlace236 { get; set; }
        public string PlusArrivalPlace236 { get; set; }
        public string BorderPlace56 { get; set; }
        public string ArrivalPlace56 { get; set; }

        public string BorderPlace61 { get; set; }
    }
}
